/*
 * Drives a CBicho through a per-frame state machine: it walks to a target bicho taken from an
 * order, turns to face it, plays the SEC_FORZAR sequence for that sequence's frame count and then
 * sends MSG_ABRIR_CAJA_FUERTE to the target. RecibeOrdenUsuario starts the action through
 * GestionaOrdenAbrirCaja, which checks PuedoAbrirCaja and calls VeteABicho. Run then dispatches on
 * m_uEstado each frame. The fields m_pCaja, m_uEstado, m_iTiempoEnEstado and m_bAbierta are shared
 * by the Run_ handlers, the order handlers and IniciaDesactivacion, which returns them to the idle
 * state. Attach must come before any order, because the order and Run paths dereference m_pBicho
 * and m_pComporUsuario.
 */
using System;
using UnityEngine;

public class CAUAbrirCajaFuerte : CAcUsuario
{
    /// <summary>
    /// INACTIVA means idle: CompruebaEstasActiva reports active for any other value, and Run has no
    /// case for it. The value is saved as a Byte, so reordering the members changes what saved
    /// games load into.
    /// </summary>
    private enum TEstado
    {
        INACTIVA,
        YENDO_A_ABRIR_CAJA,
        GIRANDOSE_PARA_ABRIR_CAJA,
        ABRIENDO_CAJA,
        LEVANTANDOSE,
        FRENANDO
    }

    /// <summary>
    /// Tolerance passed to Misc.CompruebaEstaEncaradoABicho. If the bicho already faces the target
    /// within this margin on arrival, the turning state is skipped.
    /// </summary>
    const float ANGULO_MARGEN = 5;

    private TEstado m_uEstado;
    private CBicho m_pCaja;

    /// <summary>
    /// Frame countdown. It is set to the SEC_FORZAR frame count when opening starts and decremented
    /// once per Run in ABRIENDO_CAJA. For example, with 30 frames, Runs 1 to 30 count it down to 0
    /// and the message goes out on the 31st Run.
    /// </summary>
    private int m_iTiempoEnEstado;
    /// <summary>
    /// Becomes true once Run_AbriendoCaja has sent MSG_ABRIR_CAJA_FUERTE, so IniciaDesactivacion
    /// does not send it a second time.
    /// </summary>
    private bool m_bAbierta;

    public CAUAbrirCajaFuerte() { }

    /// <summary>
    /// Teardown happens only after a successful Init. LiberaVars here is this class's own empty
    /// one, and base.End then clears the shared pointers.
    /// </summary>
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
        // Resets this class's state before base.Init marks the object as ok.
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
        // base.Run first clears the wounded flag once the hit reaction has finished, and then the
        // current state's handler runs.
        base.Run();

        switch (m_uEstado)
        {
            case TEstado.YENDO_A_ABRIR_CAJA:
                Run_YendoAAbrirCaja();
                break;
            case TEstado.GIRANDOSE_PARA_ABRIR_CAJA:
                Run_GirandoseParaAbrirCaja();
                break;
            case TEstado.ABRIENDO_CAJA:
                Run_AbriendoCaja();
                break;
            case TEstado.LEVANTANDOSE:
                Run_Levantandose();
                break;
            case TEstado.FRENANDO:
                Run_Frenando();
                break;
        }
    }

    // --------------------------
    // mensajes
    // --------------------------

    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Returns false for any verb other than these two, so the caller knows this action did not
        // handle the order.
        bool bContestado = true;

        switch (pOrdenUsuario.m_Verbo)
        {
            case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                GestionaOrdenDejaDeIr(pOrdenUsuario);
                break;

            case TOrdenUsuario.Verbo.Val.V_ABRE_CAJA_FUERTE:
                GestionaOrdenAbrirCaja(pOrdenUsuario);
                break;

            default:
                bContestado = false;
                break;
        }

        return bContestado;
    }

    // --------------------------
    // inicio y fin
    // --------------------------
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Activation is the same as order handling. V_ABRE_CAJA_FUERTE starts the walk, and
        // V_DEJA_DE_IR on an idle action simply deactivates it.
        RecibeOrdenUsuario(pOrdenUsuario);
    }

    public override void IniciaDesactivacion(TMotivoDesactivacion Motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // Movement is always stopped. The sequence is removed only for reasons other than
        // FIN_ACCION, so a normal finish leaves the current animation in place.
        m_pComporUsuario.Para();

        if (Motivo != TMotivoDesactivacion.FIN_ACCION)
            m_pComporUsuario.QuitaSecuencia();

        // If the action is deactivated during ABRIENDO_CAJA before the countdown ends, the target
        // still gets MSG_ABRIR_CAJA_FUERTE and the completion sound, so the opening completes
        // early. m_bAbierta keeps this from repeating after Run_AbriendoCaja has already sent the
        // message.
        if (!m_bAbierta && m_uEstado == TEstado.ABRIENDO_CAJA)
        {
            m_pCaja.RecibeMensaje((int)TMensaje.MSG_ABRIR_CAJA_FUERTE, null);

            PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
        }

        // Undoes the SetApartable(false) from Run_YendoAAbrirCaja, then clears the target and
        // state so that CompruebaEstasActiva reports inactive.
        m_pBicho.SetApartable(true);

        m_pCaja = null;
        m_uEstado = TEstado.INACTIVA;
        m_bAbierta = false;

        // Releases the TPB_GANZUA inventory lock taken when the walk started, then hands
        // initiative back.
        Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_GANZUA, false);

        m_pComporUsuario.ActivaIniciativaPropia(false);
    }

    // --------------------------
    // info
    // --------------------------
    public override bool CompruebaEstasActiva()
    {
        return !(m_uEstado == TEstado.INACTIVA);
    }

    public override bool CompruebaPuedesSerDesactivada()
    {
        return (true);
    }

    public override IdAU.Val GetId()
    {
        return (IdAU.Val.ID_AU_ABRIR_CAJA_FUERTE);
    }

    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);

        // Flag 2048 is set whenever this runs, regardless of the action's state or whether a
        // TPB_GANZUA is carried.
        pInfoAliado.FlagsPuedeUsar.Set(2048);
    }

    // --------------------------
    // serializacion
    // --------------------------
    public override int Serialise(ISavRW _pRW)
    {
        // On load, the fields are reset first, so if the base reports not ok, the action stays
        // idle.
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        if (IsOk())
        {
            // The write order (state as a Byte, target via savPtr, countdown, flag) must be
            // identical for saving and loading.
            m_uEstado = (TEstado)_pRW.savType((Byte)m_uEstado);
            m_pCaja = _pRW.savPtr(m_pCaja);

            m_iTiempoEnEstado = _pRW.savType(m_iTiempoEnEstado);

            m_bAbierta = _pRW.savType(m_bAbierta);
        }

        return 0;
    }

    // --------------------------
    // Comportamientos en cada estado
    // --------------------------
    

    private void Run_YendoAAbrirCaja()
    {
        // Polls the movement result each frame. While the movement is neither STE_CUMPLIDO nor
        // STE_FALLADO, nothing happens.
        switch (m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:

                if (m_pCaja != null)
                {
                    // From here until IniciaDesactivacion, the bicho cannot be pushed aside. It
                    // turns toward the target first unless it already faces it within
                    // ANGULO_MARGEN.
                    m_pBicho.SetApartable(false);

                    if (!Misc.CompruebaEstaEncaradoABicho(m_pBicho, m_pCaja, ANGULO_MARGEN))
                    {
                        m_pComporUsuario.EncaraHaciaPosicion(m_pCaja.GetpDescPos());

                        m_uEstado = TEstado.GIRANDOSE_PARA_ABRIR_CAJA;
                    }
                    else
                    {
                        // The countdown starts at the SEC_FORZAR length, so the opening fires once
                        // that many extra frames have run.
                        m_iTiempoEnEstado = m_pComporUsuario.GetNumFramesSecuencia((uint)Sequence.SEC_FORZAR);
                        m_pComporUsuario.PonSecuencia((uint)Sequence.SEC_FORZAR);
                        m_uEstado = TEstado.ABRIENDO_CAJA;
                    }
                }
                else
                {
                    // If the target is gone on arrival, the action ends without opening anything.
                    IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
                
                break;

            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                break;
        }
    }

    private void Run_GirandoseParaAbrirCaja()
    {
        // This is the same transition as the already-facing branch of Run_YendoAAbrirCaja, taken
        // once the turn reports STE_CUMPLIDO.
        if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
        {
            m_iTiempoEnEstado = m_pComporUsuario.GetNumFramesSecuencia((uint)Sequence.SEC_FORZAR);
            m_pComporUsuario.PonSecuencia((uint)Sequence.SEC_FORZAR);
            m_uEstado = TEstado.ABRIENDO_CAJA;
        }
    }

    private void Run_AbriendoCaja()
    {
        if (m_pCaja != null)
        {
            if (m_iTiempoEnEstado > 0)
            {
                m_iTiempoEnEstado--;
            }
            else
            {
                // When the countdown is exhausted, the target is opened and m_bAbierta is set so
                // deactivation won't resend the message. The state then moves to LEVANTANDOSE with
                // a zero counter.
                m_pCaja.RecibeMensaje((int)TMensaje.MSG_ABRIR_CAJA_FUERTE, null);
                m_bAbierta = true;
                m_iTiempoEnEstado = 0;
                m_uEstado = TEstado.LEVANTANDOSE;

                PlaySonidoESA(m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
            }
        }
        else
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }

    private void Run_Levantandose()
    {
        // Because Run_AbriendoCaja leaves the counter at 0, this deactivates on the first Run in
        // LEVANTANDOSE.
        if (m_iTiempoEnEstado > 0)
            m_iTiempoEnEstado--;
        else
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }

    private void Run_Frenando()
    {
        // Entered from GestionaOrdenDejaDeIr after Frena. Once braking either completes or fails,
        // the action ends.
        if (m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || m_pComporUsuario.GetEstadoMovimiento() == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
        {
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }

    }

    // --------------------------
    // Comportamientos en cada ORDEN
    // --------------------------
    private void GestionaOrdenAbrirCaja(TOrdenUsuario pOrdenUsuario)
    {
        // An order with no target bicho is ignored and leaves the state unchanged.
        if (pOrdenUsuario.u.pBicho != null)
        {
            // Initiative is turned on before the checks. Every failure path below calls
            // IniciaDesactivacion, which turns it off again.
            m_pComporUsuario.ActivaIniciativaPropia(true);

            bool bCorre = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
            if (pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE)
                bCorre = true;

            // The target is stored before calling PuedoAbrirCaja, because that method reads it
            // from m_pCaja.
            m_pCaja = pOrdenUsuario.u.pBicho;

            if (PuedoAbrirCaja())
            {
                CGestorEstadosLogicos.TEstadoLogico uEstadoLogico = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
                // A VeteABicho result of 0 means the walk was accepted; any other value takes the
                // refusal path.
                int iResultado = m_pComporUsuario.VeteABicho(m_pCaja, bCorre, uEstadoLogico, TTipoUso.USO_FORZAR_CAJA_FUERTE);

                if(iResultado == 0)
                {
                    m_uEstado = TEstado.YENDO_A_ABRIR_CAJA;

                    // Locks the TPB_GANZUA in the inventory for the rest of the action;
                    // IniciaDesactivacion releases it.
                    Misc.PonBichoDeInventarioNoTransferiblePorUso(m_pBicho, TipoBicho.TPB_GANZUA, true);

                    PonerEfectoAfirmacion(m_pBicho, TTiposSonidos.TS_EMPEZAR);
                }
                else
                {
                  PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
                  IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                }
            }
            else
            {
              PonerEfectoNegacion(m_pBicho, TTiposSonidos.TS_NEGACION);
              IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            }
        }
     }


    private void GestionaOrdenDejaDeIr(TOrdenUsuario pOrdenUsuario)
    {
        // Only a walk in the EL_NORMAL logical state is braked through FRENANDO. Any other action
        // state or logical state ends the action at once.
        if(m_uEstado == TEstado.YENDO_A_ABRIR_CAJA)
        {
            if(m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
            {
                m_uEstado= TEstado.FRENANDO;

                m_pComporUsuario.Frena();
            }
            else
                IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
        else
            IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }
    private bool PuedoAbrirCaja()
    {
        bool bPuedo = false;

        if(m_pCaja != null)
        {
            // Casts the target's special info to TInfoCajaFuerte. The result is true only when
            // that info is not yet bAbierta and the bicho's container holds at least one
            // TPB_GANZUA.
            TInfoCajaFuerte pInfoCaja = (TInfoCajaFuerte)m_pCaja.GetInfoEspecial();

            if(!pInfoCaja.bAbierta)
            {
                CContenedor pContenedor = m_pBicho.GetContenedor();

                if(pContenedor != null && pContenedor.CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_GANZUA))
                {
                    bPuedo = true;
                }
            }
        }

        return bPuedo;
    }

    /// <summary>
    /// Returns the action to idle. It is called from Init and before a load.
    /// </summary>
    void BorraVars()
    {
        m_pCaja = null;
        m_uEstado = TEstado.INACTIVA;
        m_iTiempoEnEstado = 0;
        m_bAbierta = false;
    }
    void LiberaVars()
    {
    }
}
