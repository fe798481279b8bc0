/*
 * Runs a character through opening or closing an interior door in response to a user order.
 * RecibeOrdenUsuario stores the door and whether to open it, then sends the character toward one
 * of two positions beside the door and sets the state to E_YENDO. Run then advances one step per
 * call: when the walk completes it turns to face the door, and when the turn completes it sends
 * the door an open or close message and deactivates. puedoAbrirCerrar re-checks the door before
 * each step. IniciaDesactivacion resets all four fields through BorraVars.
 */
using UnityEngine;

public class CAUAbrirPuertaInterior : CAcUsuario
{
    public CAUAbrirPuertaInterior()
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
    /// Clears the fields before base initialisation, so a reused instance starts inactive.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        this.BorraVars();
        return base.Init(pMsb);
    }
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }
    public override void Run()
    {
        base.Run();
        // m_uEstado is stored as an int and cast here. E_INACTIVO and any value outside the enum
        // fall to default and do nothing.
        switch ((CAUAbrirPuertaInterior.eEstado)m_uEstado)
        {
            case CAUAbrirPuertaInterior.eEstado.E_YENDO:
                {
                    this.runYendo();
                    break;
                }
            case CAUAbrirPuertaInterior.eEstado.E_GIRANDO:
                {
                    this.runGirando();
                    break;
                }
            case CAUAbrirPuertaInterior.eEstado.E_ABRIENDO:
                {
                    this.runAbriendo();
                    break;
                }
            case CAUAbrirPuertaInterior.eEstado.E_CERRANDO:
                {
                    this.runCerrando();
                    break;
                }
            default:
                break;
        }
    }
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // A null order does nothing and is still reported as handled (true). Only a recognised
        // verb on a non-null order runs a handler, and any other verb returns false.
        bool result = true;
        if (pOrdenUsuario != null)
        {
            switch (pOrdenUsuario.m_Verbo)
            {
                case TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR:
                    {
                        this.ordenDejarDeIr(pOrdenUsuario);
                        break;
                    }
                case TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR:
                    {
                        this.ordenIrAAbrirCerrarPuertaInterior(pOrdenUsuario);
                        break;
                    }
                default:
                    result = false;
                    break;
            }
        }
        return result;
    }
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }
    public override void IniciaDesactivacion(TMotivoDesactivacion motivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // Undoes the key call made with true when a locked door was targeted for opening. It is
        // skipped under either invulnerability flag, matching the condition used when it was set.
        if (this.m_bCandada && !Globals.g_pJuego.IsInvulnerable() && !Globals.g_pJuego.IsInvulnerableProtas())
        {
            Misc.PonBichoDeInventarioNoTransferiblePorUso(this.m_pBicho, TipoBicho.TPB_LLAVE, false);
        }
        // The user sequence is removed only for reasons other than a normal end of action.
        if (motivo != TMotivoDesactivacion.FIN_ACCION)
        {
            this.m_pComporUsuario.QuitaSecuencia();
        }
        // Own initiative is switched off only when the character is not crouching.
        if (!this.m_pBicho.EstaAgachado())
        {
            this.m_pComporUsuario.ActivaIniciativaPropia(false);
        }
        this.m_pComporUsuario.Para();
        // Resets m_uEstado to E_INACTIVO, so CompruebaEstasActiva returns false from here on.
        BorraVars();
    }
    public override bool CompruebaEstasActiva()
    {
        return (this.m_uEstado != 0);
    }
    public override bool CompruebaPuedesSerDesactivada()
    {
        // 3 and 4 are E_ABRIENDO and E_CERRANDO in enum order, so only those two states refuse
        // deactivation.
        return m_uEstado != 3 && m_uEstado != 4;
    }
    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        // Sets this action's flag in the ally info's usable-action flags. A null info is ignored.
        if (pInfoAliado != null)
        {
            pInfoAliado.FlagsPuedeUsar.Set(4194304u);
        }
    }
    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_ABRIR_PUERTA_INTERIOR;
    }
    public override int Serialise(ISavRW _pRW)
    {
        // Resetting before a read leaves every field at its default if IsOk fails and nothing is
        // loaded.
        if (_pRW.IsReading())
        {
            this.BorraVars();
        }
        base.Serialise(_pRW);
        if (this.IsOk())
        {
            // Reading and writing use this same sequence of four fields, so the order must not
            // change on either side.
            this.m_uEstado = _pRW.savType(this.m_uEstado);
            this.m_pPuerta = _pRW.savPtr(this.m_pPuerta);
            this.m_bAbrir = _pRW.savType(this.m_bAbrir);
            this.m_bCandada = _pRW.savType(this.m_bCandada);
        }
        return 0;
    }

    /// <summary>
    /// Waits for the walk to the door. Completion moves on to turning, failure ends the action, and
    /// any other movement state keeps waiting.
    /// </summary>
    private void runYendo()
    {
        switch (this.m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                {
                    this.ordenGirar();
                    break;
                }
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                {
                    this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                    break;
                }
        }
    }
    /// <summary>
    /// When the turn completes, m_bAbrir decides between the open and close messages. A failed turn
    /// ends the action.
    /// </summary>
    private void runGirando()
    {
        switch (this.m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                {
                    if (this.m_bAbrir)
                    {
                        this.ordenAbrir();
                    }
                    else
                    {
                        this.ordenCerrar();
                    }
                    break;
                }
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                {
                    this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                    break;
                }
        }
    }
    /// <summary>
    /// Ends the action once the animation is no longer executing.
    /// </summary>
    private void runAbriendo()
    {
        if (this.m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
        {
            this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    private void runCerrando()
    {
        if (this.m_pComporUsuario.GetEstadoAnim() != CGestorAnimPeaton.TEstadoEjecucion.STE_EJECUTANDO)
        {
            this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    /// <summary>
    /// A null target leaves the action untouched. A door without TInfoPuertaSector info is nulled,
    /// so puedoAbrirCerrar rejects it below.
    /// </summary>
    private void ordenIrAAbrirCerrarPuertaInterior(TOrdenUsuario pOrdenUsuario)
    {
        this.m_pPuerta = pOrdenUsuario.u.pBicho;
        if (this.m_pPuerta != null)
        {
            TInfoPuertaSector tInfoPuertaSector = (TInfoPuertaSector)this.m_pPuerta.GetInfoEspecial();
            if (tInfoPuertaSector != null)
            {
                this.m_bCandada = tInfoPuertaSector.EstaCandada();
                // The action toggles the door: a closed door is opened and an open door is closed.
                this.m_bAbrir = !tInfoPuertaSector.EstaAbierta();
            }
            else
            {
                this.m_pPuerta = null;
            }
            if (this.puedoAbrirCerrar())
            {
                // Running mode is passed on to path selection.
                bool bCorre = pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
                CGestorEstadosLogicos.TEstadoLogico tEstadoLogico = this.m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
                // Two candidate positions are computed for this character. EligeCaminoMasCorto
                // picks one and returns 0 when a path was found.
                TDescriptorPosicion[] posiciones = new TDescriptorPosicion[]
				{
					new TDescriptorPosicion(tInfoPuertaSector.CalcP0(this.m_pBicho)),
					new TDescriptorPosicion(tInfoPuertaSector.CalcP1(this.m_pBicho))
				};
                int numPosiciones = 2;
                uint iPosicionElegida = 0u;
                if (this.m_pComporUsuario.EligeCaminoMasCorto(posiciones, numPosiciones, bCorre, ref iPosicionElegida, tEstadoLogico) == 0)
                {
                    this.m_pComporUsuario.ActivaIniciativaPropia(true);
                    // The key is flagged only when opening a locked door without invulnerability.
                    // IniciaDesactivacion reverses this.
                    if (this.m_bCandada && this.m_bAbrir && !Globals.g_pJuego.IsInvulnerable() && !Globals.g_pJuego.IsInvulnerableProtas())
                    {
                        Misc.PonBichoDeInventarioNoTransferiblePorUso(this.m_pBicho, TipoBicho.TPB_LLAVE, true);
                    }
                    this.m_uEstado = (int)eEstado.E_YENDO;
                    return;
                }
                this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                return;
            }
            this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    private void ordenDejarDeIr(TOrdenUsuario pOrdenUsuario)
    {
        this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }
    private void ordenGirar()
    {
        if (this.puedoAbrirCerrar())
        {
            TVector3 vector = default(TVector3);
            GlobalMembers.SubVector(ref vector, this.m_pPuerta.GetPos(), this.m_pBicho.GetPos());
            TAngulo girarAt = default(TAngulo);
            girarAt.SetFromVector(vector.x, vector.y);
            this.m_pComporUsuario.GiraSobreMundo(girarAt);
            this.m_uEstado = (int)eEstado.E_GIRANDO;
            return;
        }
        this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }
    private void ordenAbrir()
    {
        if (this.puedoAbrirCerrar())
        {
            // For a locked door without invulnerability, message 220 is sent before the 142
            // message that carries the character.
            if (this.m_bCandada && !Globals.g_pJuego.IsInvulnerable() && !Globals.g_pJuego.IsInvulnerableProtas())
            {
                this.m_pPuerta.RecibeMensaje(220, null);
            }
            this.m_pPuerta.RecibeMensaje(142, this.m_pBicho);
            // The action deactivates right after the message is sent and does not wait for the
            // door.
            this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
        else
        {
            this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    private void ordenCerrar()
    {
        if (this.puedoAbrirCerrar())
        {
            // Message 143 carries the character, and the action then ends immediately.
            this.m_pPuerta.RecibeMensaje(143, this.m_pBicho);
            this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
            return;
        }
        this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }
    private bool puedoAbrirCerrar()
    {
        bool result = false;
        if (this.m_pPuerta != null)
        {
            TInfoPuertaSector tInfoPuertaSector = (TInfoPuertaSector)this.m_pPuerta.GetInfoEspecial();
            if (tInfoPuertaSector != null)
            {
                if (this.m_bAbrir)
                {
                    if (tInfoPuertaSector.EstaCandada())
                    {
                        if (Globals.g_pJuego.IsInvulnerable() || Globals.g_pJuego.IsInvulnerableProtas() || this.m_pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_LLAVE) != null)
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        // Clearing m_bCandada here stops IniciaDesactivacion from reversing the
                        // key call for a door that is no longer locked.
                        this.m_bCandada = false;
                        result = !tInfoPuertaSector.EstaAbierta();
                    }
                }
                else
                {
                    result = tInfoPuertaSector.EstaAbierta();
                }
            }
        }
        return result;
    }
    private void BorraVars()
    {
        this.m_uEstado = (int)eEstado.E_INACTIVO;
        this.m_pPuerta = null;
        this.m_bAbrir = false;
        this.m_bCandada = false;
    }
    private void LiberaVars()
    {
    }
    /// <summary>
    /// Holds eEstado values as an int, so it is cast in Run and compared against literals
    /// elsewhere.
    /// </summary>
    private int m_uEstado;
    private CBicho m_pPuerta;
    private bool m_bAbrir;
    /// <summary>
    /// Set from the door at order time and used to pair the key calls on start and deactivation.
    /// </summary>
    private bool m_bCandada;
    private enum eEstado
    {
        E_INACTIVO,
        E_YENDO,
        E_GIRANDO,
        E_ABRIENDO,
        E_CERRANDO
    }
}
