/// <summary>
/// Runs a tool-use action as a small state machine: a target given by an order is reached, faced,
/// cut during an animation sequence, and then the action resets. Orders enter through
/// RecibeOrdenUsuario, Run advances the current state once per call, and IniciaDesactivacion is the
/// single exit that clears the target, the cut flag and the state back to INACTIVA. While the
/// action runs, the tenazas item in the inventory is marked non-transferable, and deactivation
/// releases it again. An electric impact ends the action with MUERTE, and the state, target and cut
/// flag are saved and restored through Serialise.
/// </summary>
public class CAUUsarTenazas : CAcUsuario
{
    /// <summary>
    /// INACTIVA is the first member and so has value zero, which is what CompruebaEstasActiva
    /// compares against.
    /// </summary>
    private enum TEstado
    {
        INACTIVA,
        YENDO_A_PUNTO,
        ENCARANDO,
        USANDO_TENAZAS,
        FRENANDO
    }

    private const string MARCA_TIEMPO_CORTAR = "CORTA_ALAMBRADA";

    private TEstado m_uEstado;
    /// <summary>
    /// The target taken from the order, which can be an alambrada, an electrifiable fence or a
    /// saboteable timon; null means there is no target, and PuedoUsarTenazas then fails.
    /// </summary>
    private CBicho m_pAlambrada;
    private bool m_bCortada;

    public CAUUsarTenazas()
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
        // Fields are reset before base initialisation, so a failed Init still leaves the action
        // inactive; any non-zero base result is reported as 1.
        BorraVars();

        int result = 0;
        result |= base.Init(pMsb);

        if (result != 0)
        {
            return 1;
        }

        return 0;
    }

    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        int result = 0;
        result |= base.Attach(pBicho, pComporUsuario);

        if (result != 0)
        {
            return 1;
        }

        return 0;
    }

    public override void Run()
    {
        // INACTIVA has no case, so an inactive action only runs the base behaviour.
        base.Run();

        switch (m_uEstado)
        {
            case TEstado.YENDO_A_PUNTO:
                RunYendoAPunto();
                break;

            case TEstado.ENCARANDO:
                RunEncarando();
                break;

            case TEstado.USANDO_TENAZAS:
                RunUsandoTenazas();
                break;

            case TEstado.FRENANDO:
                RunFrenando();
                break;
        }
    }

    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // False tells the caller that the verb was not handled here.
        bool result = true;

        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                GestionaVerboDejaDeIr(pOrdenUsuario);
                break;

            case TOrdenUsuario.Verbo.Val.V_CORTA_ALAMBRADA:
                GestionaVerboCortaAlambrada(pOrdenUsuario);
                break;

            default:
                result = false;
                break;
        }

        return result;
    }

    public override bool RecibeMensaje(int iMensaje, object objParam)
    {
        bool result = true;
        bool lbRecibido = false;

        TMensaje mensaje = (TMensaje)iMensaje;
        // Only electric impacts cancel the action; any other impact still counts as received,
        // because result stays true for this message.
        if (mensaje == TMensaje.MSG_ERES_IMPACTADO)
        {
            TMsgImpacto tMsgImpacto = (TMsgImpacto)objParam;
            if (tMsgImpacto != null)
            {
                if (tMsgImpacto.pImpacto.GetInfo().TipoImpacto == CImpacto.TTipoImpacto.ELECTRICO)
                {
                    m_pComporUsuario.QuitaSecuencia();
                    IniciaDesactivacion(TMotivoDesactivacion.MUERTE);
                }
            }
        }
        else
        {
            result = false;
        }

        // The base class sees every message, even one already handled here, and the method reports
        // true if either side handled it.
        lbRecibido = base.RecibeMensaje(iMensaje, objParam);

        return result || lbRecibido;
    }

    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Activation and later orders share one dispatcher, so both go through the same state
        // checks.
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // If the action is interrupted during the cut before the break happened, the sequence's
        // representative frames are shown and the fence is still broken, so the cut is not lost.
        if (Motivo != 0)
        {
            m_pComporUsuario.QuitaSecuencia();

            if (!m_bCortada && m_uEstado == TEstado.USANDO_TENAZAS && m_pAlambrada != null)
            {
                m_pComporUsuario.ActivaFramesRepresentativos(GetSecuencia());
                RompeAlambrada();
            }
        }

        // This undoes the non-transferable mark set when the order was accepted, on every
        // deactivation path.
        CBicho cBicho = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_TENAZAS);
        if (cBicho != null)
        {
            cBicho.SetNoTransferiblePorUso(bNoTransferible: false);
        }

        m_pComporUsuario.Para();
        m_uEstado = TEstado.INACTIVA;
        m_pAlambrada = null;
        m_pComporUsuario.ActivaIniciativaPropia(bActiva: false);
        m_bCortada = false;
    }

    public override bool CompruebaEstasActiva()
    {
        // Any state other than INACTIVA counts as active, including FRENANDO.
        return m_uEstado != 0;
    }

    public override bool CompruebaPuedesSerDesactivada()
    {
        return true;
    }

    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_USAR_TENAZAS;
    }

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);

        // FlagsLleva depends on carrying the item, FlagsPuedeUsar is set unconditionally, and
        // FlagsGenerales is set only while the cut is in progress.
        if (m_pBicho.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_TENAZAS))
        {
            pInfoAliado.FlagsLleva.SetFlagNum(20u);
        }

        pInfoAliado.FlagsPuedeUsar.Set(268435456u);

        if (m_uEstado == TEstado.USANDO_TENAZAS)
        {
            pInfoAliado.FlagsGenerales.Set(536870912u);
        }
    }

    public override int Serialise(ISavRW _pRW)
    {
        // On reading, fields are cleared first so that nothing stale survives if the base reports
        // a failure.
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            // The state is stored as a byte, and these three calls must stay in the same order for
            // writing and reading.
            m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
            m_pAlambrada = _pRW.savPtr(m_pAlambrada);
            m_bCortada = _pRW.savType(m_bCortada);
        }

        return 0;
    }

    private void GestionaVerboCortaAlambrada(TOrdenUsuario pOrdenUsuario)
    {
        // An order with a null target is ignored, and a new order while already walking retargets
        // the action; once the character is facing or cutting, a new order is ignored.
        if (pOrdenUsuario.u.pBicho != null && (m_uEstado == TEstado.INACTIVA || m_uEstado == TEstado.YENDO_A_PUNTO))
        {
            m_pComporUsuario.ActivaIniciativaPropia(bActiva: true);

            bool abCorre = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
            m_pAlambrada = pOrdenUsuario.u.pBicho;
            TDescriptorPosicion[] posicionesCortar = null;
            uint piNumPosiciones = 0u;
            TipoBicho tBicho = m_pAlambrada.GetTipoBicho();
            TipoBicho tipoBicho = tBicho;
            // Cutting positions come from the special info of the two fence types; any other type
            // leaves zero positions.
            if (tipoBicho == TipoBicho.TPB_ALAMBRADA)
            {
                TInfoAlambrada tInfoAlambrada = (TInfoAlambrada)m_pAlambrada.GetInfoEspecial();
                if (tInfoAlambrada != null)
                {
                    posicionesCortar = tInfoAlambrada.GetPosicionesCortar();
                    piNumPosiciones = tInfoAlambrada.GetNumPosicionesCortar();
                }
            }
            else if (tipoBicho == TipoBicho.TPB_VALLA_ELECTRIFICABLE)
            {
                TInfoVallaElectrificable tInfoVallaElectrificable = (TInfoVallaElectrificable)m_pAlambrada.GetInfoEspecial();
                if (tInfoVallaElectrificable != null)
                {
                    posicionesCortar = tInfoVallaElectrificable.GetPosicionesCortar();
                    piNumPosiciones = tInfoVallaElectrificable.GetNumPosicionesCortar();
                }
            }

            CBicho cBicho = m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_TENAZAS);
            if (cBicho != null)
            {
                cBicho.SetNoTransferiblePorUso(bNoTransferible: true);
            }

            uint piPosCOO = 0u;
            // A zero return means a path was chosen, for example to the nearest of two cutting
            // positions, and the character starts walking. With no positions, a saboteable timon
            // is approached directly; anything else is refused.
            if (piNumPosiciones > 0 && m_pComporUsuario.EligeCaminoMasCorto(posicionesCortar, (int)piNumPosiciones, abCorre, ref piPosCOO, m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse()) == 0)
            {
                PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                m_uEstado = TEstado.YENDO_A_PUNTO;
            }
            else if (m_pAlambrada.GetTipoBicho() == TipoBicho.TPB_TIMON_ZERO_SABOTEABLE)
            {
                m_pComporUsuario.VeteABicho(m_pAlambrada, abCorre, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, TTipoUso.USO_APROXIMAR);
                PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                m_uEstado = TEstado.YENDO_A_PUNTO;
            }
            else
            {
                PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                // Deactivating here also releases the item that was just marked.
                IniciaDesactivacion();
            }
        }
    }

    private void GestionaVerboDejaDeIr(TOrdenUsuario pOrdenUsuario)
    {
        // Braking is used only while walking in the normal logical state; in any other case the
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
        if (PuedoUsarTenazas())
        {
            // This waits until the movement ends, whether it succeeded or failed; a failed
            // movement ends the action instead of facing the target.
            if (MovimientoCumplido())
            {
                if (MovimientoCumplidoConExito())
                {
                    m_uEstado = TEstado.ENCARANDO;
                    m_pComporUsuario.EncaraHaciaPosicion(m_pAlambrada.GetpDescPos());
                }
                else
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

    private void RunEncarando()
    {
        if (!MovimientoCumplido())
        {
            return;
        }

        // After facing the target, the cutting sequence starts and the target is notified with
        // message 157.
        if (MovimientoCumplidoConExito())
        {
            m_uEstado = TEstado.USANDO_TENAZAS;
            m_pComporUsuario.PonSecuencia(GetSecuencia());
            m_pAlambrada.RecibeMensaje(157, m_pBicho);
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    private void RunUsandoTenazas()
    {
        if (PuedoUsarTenazas())
        {
            // The fence is broken once; m_bCortada records that it happened so neither a later
            // frame nor an interruption breaks the fence a second time.
            if (!m_bCortada && (DeboRomper() || m_pAlambrada.GetTipoBicho() == TipoBicho.TPB_TIMON_ZERO_SABOTEABLE))
            {
                RompeAlambrada();
                m_bCortada = true;
            }

            // The sequence is removed before deactivating, and because m_bCortada is already set,
            // deactivation does not break the fence again.
            if (AnimCumplida())
            {
                PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
                m_pComporUsuario.QuitaSecuencia();
                IniciaDesactivacion();
            }
        }
        else
        {
            IniciaDesactivacion();
        }
    }

    private void RunFrenando()
    {
        // The action waits for the brake to finish before it resets.
        if (MovimientoCumplido())
        {
            IniciaDesactivacion();
        }
    }

    private bool AnimCumplida()
    {
        // If the character has no such sequence, it counts as finished, so the action cannot
        // stall.
        return !m_pBicho.Anim_TieneSecuencia(GetSecuencia()) || m_pComporUsuario.GetEstadoAnim() == CGestorAnimPeaton.TEstadoEjecucion.STE_CUMPLIDO;
    }

    private bool PuedoUsarTenazas()
    {
        return m_pAlambrada != null;
    }

    private bool DeboRomper()
    {
        // When the sequence carries the time mark, the break happens when playback reaches it;
        // otherwise it happens at the end of the animation.
        return m_pComporUsuario.CompruebaSecuenciaTieneEstaMarcaDeTiempoEnConcreto(GetSecuencia(), "CORTA_ALAMBRADA")
            ? m_pComporUsuario.CompruebaSecuenciaEstaEnMarcaDeTiempo(GetSecuencia(), "CORTA_ALAMBRADA")
            : AnimCumplida();
    }

    private void RompeAlambrada()
    {
        // The target receives message 46, and the intendencia event is raised for fences but not
        // for the saboteable timon.
        m_pAlambrada.RecibeMensaje(46, m_pBicho);
        if (m_pAlambrada.GetTipoBicho() != TipoBicho.TPB_TIMON_ZERO_SABOTEABLE)
        {
            Globals.g_pMundo.GetIntendencia().LanzarEvento(Base.STR2FLI('F', 'A', 'C', 'T'));
        }
    }

    private bool MovimientoCumplido()
    {
        CGestorMovimiento.TEstadoEjec estadoMovimiento = m_pComporUsuario.GetEstadoMovimiento();
        // A failed movement also counts as finished; MovimientoCumplidoConExito tells the two
        // outcomes apart.
        return estadoMovimiento == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || estadoMovimiento == CGestorMovimiento.TEstadoEjec.STE_FALLADO;
    }

    private bool MovimientoCumplidoConExito()
    {
        return m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO;
    }

    private uint GetSecuencia()
    {
        // The crouching check runs on every call, so a change of posture during the action changes
        // the sequence id that is checked and played.
        return m_pBicho.EstaAgachado() ? 597u : 596u;
    }

    private void BorraVars()
    {
        m_uEstado = TEstado.INACTIVA;
        m_pAlambrada = null;
        m_bCortada = false;
    }

    private void LiberaVars()
    {
    }
}
