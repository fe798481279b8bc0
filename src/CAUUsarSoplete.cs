/// <summary>
/// Runs a character's use of a torch on a target, which is either a sealed door or window, or a
/// living patrol or soldier. An accepted order walks the character to the target. Each Run call
/// then advances a state machine from walking to turning, then facing, then playing the torch
/// animation. The effect is applied when the animation reaches its time mark or ends. m_pTarget,
/// m_bTargetHumano and m_bUsado are shared by every step and reset on deactivation. Deactivation
/// also clears the torch's no-transfer flag, which was set when the order was accepted. A lost
/// condition, a failed move or a stop order each end the action through IniciaDesactivacion.
/// </summary>
public class CAUUsarSoplete : CAcUsuario
{
    private enum TEstado
    {
        INACTIVA,
        YENDO_A_PUNTO,
        CAMBIANDO_POSTURA,
        ENCARANDO,
        USANDO_SOPLETE,
        FRENANDO
    }

    /// <summary>
    /// Current step. INACTIVA means idle, and CompruebaEstasActiva reports the action as active for
    /// every other value.
    /// </summary>
    private TEstado m_uEstado;

    /// <summary>
    /// Door, window or enemy being worked on. It is null when idle, and PuedoUsarSoplete returns
    /// false while it is null.
    /// </summary>
    private CBicho m_pTarget;

    /// <summary>
    /// Set once the effect has been applied during the animation, so a deactivation that arrives
    /// mid-animation does not apply it again.
    /// </summary>
    private bool m_bUsado;

    /// <summary>
    /// True for enemy targets, which use ChamuscaEnemigo and sequences 408/409. False for doors and
    /// windows, which use RompeTransfer and sequences 594/595.
    /// </summary>
    private bool m_bTargetHumano;

    public CAUUsarSoplete()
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
        // Any non-zero result from the base class is reported as 1, and zero means success.
        if ((long)(0 | base.Init(pMsb)) != 0)
        {
            return 1;
        }
        return 0;
    }

    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        if ((long)(0 | base.Attach(pBicho, pComporUsuario)) != 0)
        {
            return 1;
        }
        return 0;
    }

    public override void Run()
    {
        // The base class runs first. INACTIVA has no case, so an idle action does nothing more
        // here.
        base.Run();
        switch (m_uEstado)
        {
            case TEstado.YENDO_A_PUNTO:
                RunYendoAPunto();
                break;
            case TEstado.USANDO_SOPLETE:
                RunUsandoSoplete();
                break;
            case TEstado.CAMBIANDO_POSTURA:
                RunCambiandoPostura();
                break;
            case TEstado.ENCARANDO:
                RunEncarando();
                break;
            case TEstado.FRENANDO:
                RunFrenando();
                break;
        }
    }

    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        bool result = true;
        // Both the open-with-torch verb and the torch-an-enemy verb go to the same handler, which
        // reads the verb to set m_bTargetHumano. Any other verb returns false, so the caller knows
        // it was not handled.
        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_ABRE_CON_SOPLETE:
                GestionaVerboAbreConSoplete(pOrdenUsuario);
                break;
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                GestionaVerboDejaDeIr(pOrdenUsuario);
                break;
            default:
                if (pOrdenUsuario.m_Verbo == TOrdenUsuario.Verbo.Val.V_SOPLETEA_BICHO)
                {
                    GestionaVerboAbreConSoplete(pOrdenUsuario);
                }
                else
                {
                    result = false;
                }
                break;
        }
        return result;
    }

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // The current animation is removed first. If deactivation arrives while the torch
        // animation plays and the effect has not fired yet, the representative frames are shown
        // and the effect is applied here. An interrupted use therefore still opens the target or
        // burns the enemy once.
        m_pComporUsuario.QuitaSecuencia();
        if (!m_bUsado && m_uEstado == TEstado.USANDO_SOPLETE && m_pTarget != null)
        {
            m_pComporUsuario.ActivaFramesRepresentativos(GetSecuencia());
            if (!m_bTargetHumano)
            {
                RompeTransfer();
            }
            else
            {
                ChamuscaEnemigo();
            }
        }
        m_pComporUsuario.Para();
        m_uEstado = TEstado.INACTIVA;
        m_pTarget = null;
        m_pComporUsuario.ActivaIniciativaPropia(bActiva: false);
        // The torch that was marked non-transferable when the order was accepted is released on
        // every deactivation path.
        CBicho bicho = m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_SOPLETE);
        bicho.SetNoTransferiblePorUso(bNoTransferible: false);
        m_bUsado = false;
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
        return IdAU.Val.ID_AU_USAR_SOPLETE;
    }

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);
        // Torch data is reported only when a torch is in the inventory: flag bit 21 and the
        // remaining charges, narrowed to a byte.
        CBicho cBicho = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_SOPLETE);
        if (cBicho != null)
        {
            pInfoAliado.FlagsLleva.SetFlagNum(21u);
            TInfoSoplete tInfoSoplete = (TInfoSoplete)cBicho.GetInfoEspecial();
            pInfoAliado.uNumCargasSoplete = (byte)tInfoSoplete.uNumCargas;
        }
    }

    public override int Serialise(ISavRW _pRW)
    {
        int result = 0;
        // When loading, fields are reset first so nothing stale survives. The base state is read
        // before these four fields, and their order (state, target, target kind, used flag) must
        // match between save and load.
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        base.Serialise(_pRW);
        if (IsOk())
        {
            m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
            m_pTarget = _pRW.savPtr(m_pTarget);
            m_bTargetHumano = _pRW.savType(m_bTargetHumano);
            m_bUsado = _pRW.savType(m_bUsado);
        }
        return result;
    }

    private void GestionaVerboAbreConSoplete(TOrdenUsuario pOrdenUsuario)
    {
        // An order is accepted only with a target and while idle or still walking. A new order can
        // redirect a walk, but it cannot interrupt turning or the animation.
        if (pOrdenUsuario.u.pBicho == null || (m_uEstado != 0 && m_uEstado != TEstado.YENDO_A_PUNTO))
        {
            return;
        }
        // The target kind is taken from the order only once the order is accepted. Only
        // V_SOPLETEA_BICHO marks an enemy job.
        m_bTargetHumano = pOrdenUsuario.m_Verbo == TOrdenUsuario.Verbo.Val.V_SOPLETEA_BICHO;
        m_pComporUsuario.ActivaIniciativaPropia(bActiva: true);
        bool bCorre = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
        m_pTarget = pOrdenUsuario.u.pBicho;
        CGestorEstadosLogicos.TEstadoLogico eMovMinimo = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
        // The torch is marked non-transferable before the move request, so a refused move still
        // reaches IniciaDesactivacion, which clears the mark.
        CBicho cBicho = m_pBicho.GetContenedor().GetBichoDeTipo(TipoBicho.TPB_SOPLETE);
        cBicho.SetNoTransferiblePorUso(bNoTransferible: true);
        if (m_pComporUsuario.VeteABicho(m_pTarget, bCorre, eMovMinimo) == 0)
        {
            // Only door and window jobs play the start acknowledgement. A refused move request
            // plays the refusal sound and ends the action at once.
            if (!m_bTargetHumano)
            {
                PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
            }
            m_uEstado = TEstado.YENDO_A_PUNTO;
        }
        else
        {
            PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
            IniciaDesactivacion();
        }
    }

    private void GestionaVerboDejaDeIr(TOrdenUsuario pOrdenUsuario)
    {
        // Braking is used only while walking in the normal logical state. In any other case the
        // action ends at once.
        if (m_uEstado == TEstado.YENDO_A_PUNTO && m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
        {
            m_uEstado = TEstado.FRENANDO;
            m_pComporUsuario.Frena();
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    private void RunYendoAPunto()
    {
        // Conditions are rechecked on each call, so a door unsealed or an enemy killed on the way
        // ends the action. A move that finished without success also ends it.
        if (!PuedoUsarSoplete())
        {
            IniciaDesactivacion();
        }
        else if (MovimientoCumplido())
        {
            if (MovimientoCumplidoConExito())
            {
                // For doors and windows, the character turns to the target's angle plus a half
                // turn, opposite the way the target faces. Enemies are faced by their position
                // instead.
                if (!m_bTargetHumano)
                {
                    TAngulo a = default(TAngulo);
                    a.SetSuma(TAngulo.c_180_Ang, m_pTarget.GetAngulo());
                    m_pComporUsuario.GiraSobreMundo(a);
                }
                else
                {
                    m_pComporUsuario.EncaraHaciaPosicion(m_pTarget.GetpDescPos());
                }
                m_uEstado = TEstado.ENCARANDO;
            }
            else
            {
                IniciaDesactivacion();
            }
        }
    }

    private void RunCambiandoPostura()
    {
        if (!PuedoUsarSoplete())
        {
            IniciaDesactivacion();
        }
        else if (MovimientoCumplido())
        {
            // Same turn as for doors and windows in RunYendoAPunto, then waits for it in
            // ENCARANDO.
            TAngulo a = default(TAngulo);
            a.SetSuma(TAngulo.c_180_Ang, m_pTarget.GetAngulo());
            m_pComporUsuario.GiraSobreMundo(a);
            m_uEstado = TEstado.ENCARANDO;
        }
    }

    private void RunEncarando()
    {
        if (!PuedoUsarSoplete())
        {
            IniciaDesactivacion();
        }
        else if (MovimientoCumplido())
        {
            // The sequence is picked from the target kind and the character's posture at this
            // moment.
            m_pComporUsuario.PonSecuencia(GetSecuencia());
            m_uEstado = TEstado.USANDO_SOPLETE;
        }
    }

    private void RunUsandoSoplete()
    {
        // The effect is applied when DeboQuemar says so, and the action ends with the completion
        // sound once the animation is done.
        if (DeboQuemar())
        {
            if (!m_bTargetHumano)
            {
                RompeTransfer();
            }
            else
            {
                ChamuscaEnemigo();
            }
            m_bUsado = true;
        }
        if (AnimCumplida())
        {
            PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
            IniciaDesactivacion();
        }
    }

    private void RunFrenando()
    {
        if (MovimientoCumplido())
        {
            IniciaDesactivacion();
        }
    }

    private bool AnimCumplida()
    {
        // A character that lacks the sequence counts as finished, so a missing animation cannot
        // stall the action.
        return !m_pBicho.Anim_TieneSecuencia(GetSecuencia()) || m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO;
    }

    private bool PuedoUsarSoplete()
    {
        bool result = false;
        if (m_pTarget != null)
        {
            // Doors and windows qualify only while sealed, and patrols and soldiers only while
            // alive. Any other type, or a null target, returns false.
            switch (m_pTarget.GetTipoBicho())
            {
                case TipoBicho.TPB_PUERTA:
                {
                    TInfoPuerta tInfoPuerta = (TInfoPuerta)m_pTarget.GetInfoEspecial();
                    result = tInfoPuerta.EstaSellada();
                    break;
                }
                case TipoBicho.TPB_VENTANA:
                {
                    TInfoVentana tInfoVentana = (TInfoVentana)m_pTarget.GetInfoEspecial();
                    result = tInfoVentana.EstaSellada();
                    break;
                }
                case TipoBicho.TPB_PATRULLERO:
                case TipoBicho.TPB_SOLDADO:
                    result = !m_pTarget.EstaMuerto();
                    break;
            }
        }
        return result;
    }

    private bool DeboQuemar()
    {
        bool result;
        // With a time mark, the effect fires when the animation reaches it. Without one, it waits
        // for the animation to end.
        if (m_pComporUsuario.CompruebaSecuenciaTieneMarcaDeTiempo(GetSecuencia()))
        {
            result = m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo(GetSecuencia());
        }
        else
        {
            result = AnimCumplida();
        }
        return result;
    }

    private void RompeTransfer()
    {
        // Sends message 78 to the target, and 220 as well when it is a padlocked door. Other
        // target types skip the padlock check because the as cast yields null. Then a charge is
        // spent and the door mark is set.
        m_pTarget.RecibeMensaje(78, null);
        TInfoPuerta tInfoPuerta = m_pTarget.GetInfoEspecial() as TInfoPuerta;
        if (tInfoPuerta != null && tInfoPuerta.EstaCandada())
        {
            m_pTarget.RecibeMensaje(220, null);
        }
        RestaCargaSoplete(bPuertaAbierta: true);
    }

    private void ChamuscaEnemigo()
    {
        // Builds a flamethrower impact from this character's position and sends it to the target
        // as message 5. Then a charge is spent without marking a door.
        CImpacto cImpacto = new CImpacto();
        TMsgImpacto tMsgImpacto = new TMsgImpacto();
        cImpacto.Set(CImpacto.TTipoImpacto.LANZALLAMAS);
        tMsgImpacto.pBicho = m_pBicho;
        tMsgImpacto.DescPosOrigen.CopyFrom(m_pBicho.GetDescPos_INSTANCE());
        tMsgImpacto.pImpacto = cImpacto;
        m_pTarget.RecibeMensaje(5, tMsgImpacto);
        RestaCargaSoplete(bPuertaAbierta: false);
    }

    private bool MovimientoCumplido()
    {
        CGestorMovimiento.TEstadoEjec movimientoCumplido = m_pComporUsuario.GetEstadoMovimiento();
        // A failed movement also counts as finished. Callers that need success check
        // MovimientoCumplidoConExito.
        return movimientoCumplido == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || movimientoCumplido == CGestorMovimiento.TEstadoEjec.STE_FALLADO;
    }

    private bool MovimientoCumplidoConExito()
    {
        return m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO;
    }

    private uint GetSecuencia()
    {
        uint result;
        if (!m_bTargetHumano)
        {
            // Each target kind has a pair of sequences, and the second of each pair is used when
            // crouched: door or window 594 standing, 595 crouched; enemy 408 standing, 409
            // crouched.
            result = ((!m_pBicho.EstaAgachado()) ? 594u : 595u);
        }
        else
        {
            result = (uint)((!m_pBicho.EstaAgachado()) ? 408 : 409);
        }
        return result;
    }

    private void RestaCargaSoplete(bool bPuertaAbierta)
    {
        // Spends one charge on the torch found in the inventory and, for door jobs, sets
        // bPuertaSopleteada. With no torch, nothing changes.
        CBicho cBicho = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_SOPLETE);
        if (cBicho != null)
        {
            TInfoSoplete tInfoSoplete = (TInfoSoplete)cBicho.GetInfoEspecial();
            tInfoSoplete.uNumCargas--;
            if (bPuertaAbierta)
            {
                tInfoSoplete.bPuertaSopleteada = true;
            }
        }
    }

    private void BorraVars()
    {
        // Idle defaults, used by Init and before loading.
        m_uEstado = TEstado.INACTIVA;
        m_pTarget = null;
        m_bUsado = false;
        m_bTargetHumano = false;
    }

    private void LiberaVars()
    {
    }
}
