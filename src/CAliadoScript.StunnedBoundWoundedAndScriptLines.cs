/*
 * Runs the per-tick logic for several special modes of the ally (MOD_ATONTADO,
 * MOD_ATADO_Y_AMORDAZADO, MOD_HERIDO, MOD_HUYENDO_ZONA_ATROPELLO) and turns the current script
 * line into an internal state. Each PonEnModo_ method leaves the current sub-state and state,
 * switches the global mode and sets a bit in m_uFlagsChusma. The matching Run_ method is then
 * called once per tick and advances a small state machine paced by a tick counter loaded from
 * animation frame counts. When a state ends, FinDeEstado either resumes an interrupted script or
 * dispatches on m_ModoGlobal. In MOD_SCRIPT it calls Pri_InterpretaLineaActualDeScript, which
 * reads the next line and starts the state that line asks for.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class CAliadoScript : CCompor
{
    /// <summary>
    /// One call is one tick, and each sub-state acts only on a tick where
    /// m_uContadorTicksModoAtontado is zero. At that point it loads the counter with the frame
    /// count of the animation it starts and picks the next sub-state. The decrement at the end of
    /// the method then spaces the steps out. For a 30-frame animation the counter is set to 30 and
    /// drops to 29 on that same call. It reaches zero 29 calls later, so the next sub-state acts on
    /// the 31st call.
    /// </summary>
    private void Run_MOD_ATONTADO()
    {
        CAliadoScript.TEstadosAtontado siguienteEstado_MOD_ATONTADO = this.m_SiguienteEstado_MOD_ATONTADO;
        switch (siguienteEstado_MOD_ATONTADO)
        {
        case CAliadoScript.TEstadosAtontado.ATN_DE_PIE:
            // The three entry sub-states differ only in the falling or pushed animation they play.
            // All three lead to ATN_ATONTADO.
            if (this.m_uContadorTicksModoAtontado == 0U)
            {
                // If m_TipoAtontamiento matches neither case, no animation is started and the
                // counter stays zero. ATN_ATONTADO then runs on the very next tick.
                switch (this.m_TipoAtontamiento)
                {
                    case CAliadoScript.TTipoAtontamiento.TA_ATONTADO:
                        this.m_pGestorAnim.PonSecuencia(Sequence.SEC_CAER_ATONTADO);
                        this.m_uContadorTicksModoAtontado = (uint)this.m_pGestorAnim.GetNumFramesSecuencia(630U);
                        break;

                    case CAliadoScript.TTipoAtontamiento.TA_EMPUJADO:
                        this.m_pGestorAnim.PonSecuencia(Sequence.SEC_SER_EMPUJADO);
                        this.m_uContadorTicksModoAtontado = (uint)this.m_pGestorAnim.GetNumFramesSecuencia(640U);
                        break;
                }
                this.m_SiguienteEstado_MOD_ATONTADO = CAliadoScript.TEstadosAtontado.ATN_ATONTADO;
            }
            break;

        case CAliadoScript.TEstadosAtontado.ATN_ARRODILLADO:
            if (this.m_uContadorTicksModoAtontado == 0U)
            {
                switch (this.m_TipoAtontamiento)
                {
                    case CAliadoScript.TTipoAtontamiento.TA_ATONTADO:
                        this.m_pGestorAnim.PonSecuencia(Sequence.SEC_CAER_ATONTADO_ARROD);
                        this.m_uContadorTicksModoAtontado = (uint)this.m_pGestorAnim.GetNumFramesSecuencia(631U);
                        break;

                    case CAliadoScript.TTipoAtontamiento.TA_EMPUJADO:
                        this.m_pGestorAnim.PonSecuencia(Sequence.SEC_SER_EMPUJADO_ARROD);
                        this.m_uContadorTicksModoAtontado = (uint)this.m_pGestorAnim.GetNumFramesSecuencia(641U);
                        break;
                }
                this.m_SiguienteEstado_MOD_ATONTADO = CAliadoScript.TEstadosAtontado.ATN_ATONTADO;
            }
            break;

        case CAliadoScript.TEstadosAtontado.ATN_TUMBADO:
            if (this.m_uContadorTicksModoAtontado == 0U)
            {
                switch (this.m_TipoAtontamiento)
                {
                    case CAliadoScript.TTipoAtontamiento.TA_ATONTADO:
                        this.m_pGestorAnim.PonSecuencia(Sequence.SEC_CAER_ATONTADO_TUMB);
                        this.m_uContadorTicksModoAtontado = (uint)this.m_pGestorAnim.GetNumFramesSecuencia(632U);
                        break;

                    case CAliadoScript.TTipoAtontamiento.TA_EMPUJADO:
                        this.m_pGestorAnim.PonSecuencia(Sequence.SEC_SER_EMPUJADO_TUMB);
                        this.m_uContadorTicksModoAtontado = (uint)this.m_pGestorAnim.GetNumFramesSecuencia(642U);
                        break;
                }
                this.m_SiguienteEstado_MOD_ATONTADO = CAliadoScript.TEstadosAtontado.ATN_ATONTADO;
            }
            break;

        case CAliadoScript.TEstadosAtontado.ATN_ATONTADO:
            if (this.m_uContadorTicksModoAtontado == 0U)
            {
                // The collision volume and selection zone are switched to the lying-down posture
                // for as long as the hold lasts. They are restored in ATN_SALIENDO_ATONTAMIENTO.
                this.m_pBicho.GetMotor().SetVolColisionYZonaSel(CGestorCambioModo.TIndicePostura.POSTURA_TUMBADO);
                this.m_pGestorAnim.PonSecuencia(Sequence.SEC_ESTAR_ATONTADO);
                this.m_uContadorTicksModoAtontado = (uint)this.m_pGestorAnim.GetNumFramesSecuencia(633U);
                // The hold lasts the animation length plus m_uTicksTotalesModoAtontado. For
                // example, 40 frames plus 200 extra ticks gives a counter of 240.
                this.m_uContadorTicksModoAtontado += this.m_uTicksTotalesModoAtontado;
                this.m_pBicho.Anim_SetPegoteExpresion(24);
                this.m_SiguienteEstado_MOD_ATONTADO = CAliadoScript.TEstadosAtontado.ATN_SALIENDO_ATONTAMIENTO;
            }
            break;

        case CAliadoScript.TEstadosAtontado.ATN_SALIENDO_ATONTAMIENTO:
            if (this.m_uContadorTicksModoAtontado == 0U)
            {
                this.m_pBicho.GetMotor().RestauraVolColisionYZonaSel();
                this.m_pGestorAnim.PonSecuencia(Sequence.SEC_DESPERTAR_DE_ATONTADO);
                this.m_uContadorTicksModoAtontado = (uint)this.m_pGestorAnim.GetNumFramesSecuencia(634U);
                this.m_pBicho.Anim_SetPegoteExpresion(0);
                this.m_pBicho.GetFlagsVisibilidad().Clear(19);
                this.m_SiguienteEstado_MOD_ATONTADO = CAliadoScript.TEstadosAtontado.ATN_FIN;
            }
            break;

        case CAliadoScript.TEstadosAtontado.ATN_FIN:
            if (this.m_uContadorTicksModoAtontado == 0U)
            {
                // m_SiguienteEstado_MOD_ATONTADO is left at ATN_FIN here. Leaving the mode depends
                // on PonEnEstado_STI_HACIENDO_NADA.
                this.m_pGestorAnim.QuitaSecuencia();
                this.PonEnEstado_STI_HACIENDO_NADA();
            }
            break;
        }

        // The guard stops the unsigned counter from wrapping below zero.
        if (this.m_uContadorTicksModoAtontado != 0U)
        {
            this.m_uContadorTicksModoAtontado -= 1U;
        }
    }

    /// <summary>
    /// Undoes what MOD_ATONTADO changed on the creature. It reactivates the watcher, makes the
    /// creature pushable again, restores the cursor flag, resets the expression and posture, and
    /// clears the type.
    /// </summary>
    private void AlSalirDel_ModoAt()
    {
        if (this.m_pVigilador != null)
        {
            this.m_pVigilador.Activar();
        }

        this.m_pBicho.GetFlagsVisibilidad().Clear(19);
        this.m_pBicho.SetApartable(true);
        this.m_pBicho.GetFlagsCursor().Set(64U);
        this.m_pBicho.Anim_SetPegoteExpresion(0);
        this.m_pGMov.CambiaPosturaASaco(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
        // The mask clears only bit 18 (262144) and keeps every other bit of m_uFlagsChusma.
        this.m_uFlagsChusma &= 4294705151U;
        this.m_TipoAtontamiento = CAliadoScript.TTipoAtontamiento.TA_NINGUNO;
    }

    private void PonEnModo_MOD_ATADO_Y_AMORDAZADO()
    {
        // Bit 20 (1048576) is set further down, so a second call while it is set does nothing.
        // This also stops the binding animation from restarting.
        if ((this.m_uFlagsChusma & 1048576U) == 0U)
        {
            // The sub-state and state exit handlers run before SetModo, so they run while the old
            // mode is still current.
            this.AlSalirDel_SubEstado();
            this.AlSalirDel_Estado();
            this.SetModo(CAliadoScript.TModoGlobal.MOD_ATADO_Y_AMORDAZADO);

            if (this.m_pVigilador != null)
            {
                this.m_pVigilador.Desactivar();
            }

            this.m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_INUTIL);
            this.m_pBicho.SetApartable(false);
            this.m_uFlagsChusma |= 1048576U;
            this.m_pBicho.GetFlagsVisibilidad().Set(27);
            this.m_pBicho.GetFlagsCogible().Set(1U);
            this.m_pBicho.GetFlagsCursor().Clear(64U);
            // Once the creature is bound, its collision volume and selection zone stay in the
            // lying-down posture.
            this.m_pBicho.GetMotor().SetVolColisionYZonaSel(CGestorCambioModo.TIndicePostura.POSTURA_TUMBADO);
            this.m_pGestorAnim.PonSecuencia(Sequence.SEC_SER_ATADO);
            // Loads the tick counter with the length of the binding animation.
            // Run_MOD_ATADO_Y_AMORDAZADO switches to the looping bound animation when this counter
            // reaches zero.
            this.m_uContadorTicksModoAtado = this.m_pGestorAnim.GetNumFramesSecuencia(708U);
            this.m_SiguienteEstado_MOD_ATADO_Y_AMORDAZADO = CAliadoScript.TEstadosAtadoYAmordazado.AYA_SIENDO_ATADO;
        }
    }

    /// <summary>
    /// Has only one transition, from AYA_SIENDO_ATADO to AYA_ESTANDO_ATADO. After that the method
    /// only decrements a counter that is already zero, which the guard skips.
    /// </summary>
    private void Run_MOD_ATADO_Y_AMORDAZADO()
    {
        CAliadoScript.TEstadosAtadoYAmordazado siguienteEstado_MOD_ATADO_Y_AMORDAZADO = this.m_SiguienteEstado_MOD_ATADO_Y_AMORDAZADO;

        if (siguienteEstado_MOD_ATADO_Y_AMORDAZADO == CAliadoScript.TEstadosAtadoYAmordazado.AYA_SIENDO_ATADO)
        {
            if (this.m_uContadorTicksModoAtado == 0)
            {
                this.m_pGestorAnim.PonSecuencia(Sequence.SEC_ESTAR_ATADO);
                this.m_SiguienteEstado_MOD_ATADO_Y_AMORDAZADO = CAliadoScript.TEstadosAtadoYAmordazado.AYA_ESTANDO_ATADO;
            }
        }

        if (this.m_uContadorTicksModoAtado != 0)
        {
            this.m_uContadorTicksModoAtado -= 1;
        }
    }

    /// <summary>
    /// Reacts to a hit. It pauses shooting and the watcher, records where a firearm hit came from,
    /// and hands the impact to m_pMuerte. Run_MOD_HERIDO then waits on m_pMuerte.
    /// </summary>
    private void PonEnModo_MOD_HERIDO(TMsgImpacto pImpacto)
    {
        if (this.m_pDisparador != null)
        {
            this.m_pDisparador.Pausa();
        }

        this.Pri_ActivaCache(false);

        if (pImpacto != null)
        {
            CImpacto.TTipoImpacto tipoImpacto = pImpacto.pImpacto.GetInfo().TipoImpacto;

            // Only the four firearm impact types record an origin and set bit 30 (1073741824). Any
            // other type skips this block.
            switch (tipoImpacto)
            {
            case CImpacto.TTipoImpacto.PISTOLA:
            case CImpacto.TTipoImpacto.RIFLE:
            case CImpacto.TTipoImpacto.METRALLETA:
            case CImpacto.TTipoImpacto.RIFLECORTO:
                // The source creature falls back in order: the impact's creature, then the
                // creature of its dummy, then this ally itself when neither is set.
                CBicho pcBicho = pImpacto.pBicho != null ? pImpacto.pBicho : pImpacto.pDummy != null ? pImpacto.pDummy.GetBicho() : this.m_pBicho;
                // The origin is copied into the member descriptor rather than kept as a reference.
                // m_pSentidosCh is then notified with that stored copy.
                this.m_DescPosOrigenImpacto.CopyFrom(pImpacto.DescPosOrigen);
                this.m_pBichoOrigenImpacto = pcBicho;
                this.m_uFlagsChusma |= 1073741824U;

                if (this.m_pSentidosCh != null)
                {
                    this.m_pSentidosCh.ImpactoRecibidoDesde(this.m_DescPosOrigenImpacto, this.m_pBichoOrigenImpacto);
                }

                break;
            }

            // This step is separate from the type switch, so it runs for any impact whose creature
            // has a view, including non-firearm hits.
            if (pImpacto.pBicho != null && pImpacto.pBicho.GetVista() != null)
            {
                Globals.g_pMundo.ActivaChivatoAutomatico(pImpacto.pBicho);
            }
        }

        if (this.m_pVigilador != null)
        {
            this.m_pVigilador.PausaPorHerido();
        }

        this.m_pMuerte.RecibeImpacto(pImpacto);
        // Bit 31 (2147483648) marks the wounded mode. AlSalirDel_ModoHerido clears it with the
        // mask 2147483647.
        this.m_uFlagsChusma |= 2147483648U;
    }

    /// <summary>
    /// Waits until m_pMuerte reports ST_SIN_HACER_NADA or ST_CUMPLIDO. In every other state it does
    /// nothing, so the mode persists.
    /// </summary>
    private void Run_MOD_HERIDO()
    {
        CMuerte.TEstado estado = this.m_pMuerte.GetEstado();

        switch (estado)
        {
        case CMuerte.TEstado.ST_SIN_HACER_NADA:
        case CMuerte.TEstado.ST_CUMPLIDO:

            // A dead result enters MOD_MUERTO first. The wounded cleanup below runs in both the
            // dead and alive cases.
            if (this.m_pMuerte.GetSalud() == CMuerte.TEstadoSalud.STS_MUERTO)
            {
                this.PonEnModo_MOD_MUERTO();
            }

            this.AlSalirDel_ModoHerido();
            break;
        }
    }

    private void AlSalirDel_ModoHerido()
    {
        if (this.m_pVigilador != null)
        {
            this.m_pVigilador.DespausaPorHerido();
        }

        this.m_uFlagsChusma &= 2147483647U;
    }

    /// <summary>
    /// Sends the ally running to PuntoHuida. The mode switch happens only on first entry, so later
    /// calls while already fleeing just retarget the movement.
    /// </summary>
    private void PonEnModo_MOD_HUYENDO_ZONA_ATROPELLO(TVector3 PuntoHuida)
    {
        // The shooter is stopped before the sector check. So it stays stopped even when no sector
        // is found and the mode is not entered.
        if (this.m_pDisparador != null && this.m_pDisparador.EstaEjecutando())
        {
            this.m_pDisparador.Para();
        }

        this.PonEnModo_MOD_HUYENDO_ZONA_ATROPELLO_DescPosEscape.Posicion = PuntoHuida;
        // The target sector is searched along the direction from the current position to the flee
        // point, starting from the current sector.
        this.PonEnModo_MOD_HUYENDO_ZONA_ATROPELLO_DescPosEscape.pSector = this.m_pBicho.GetSector().GetMapa().FindSectorDirec(this.m_pBicho.GetPos(), this.PonEnModo_MOD_HUYENDO_ZONA_ATROPELLO_DescPosEscape.Posicion, this.m_pBicho.GetSector());

        // With no sector, or a creature that is dead or dying, the method returns after stopping
        // the shooter and does not move.
        if (this.PonEnModo_MOD_HUYENDO_ZONA_ATROPELLO_DescPosEscape.pSector != null && !this.m_pBicho.EstaMuertoOMuriendo())
        {
            if (this.m_ModoGlobal != CAliadoScript.TModoGlobal.MOD_HUYENDO_ZONA_ATROPELLO)
            {
                this.AlSalirDel_SubEstado();
                this.AlSalirDel_Estado();
                this.SetModo(CAliadoScript.TModoGlobal.MOD_HUYENDO_ZONA_ATROPELLO);
                this.m_uFlagsChusma |= 2097152U;

                if (this.m_pDisparador != null)
                {
                    this.m_pDisparador.Pausa();
                }

                if (this.m_pVigilador != null)
                {
                    this.m_pVigilador.SetCabezaLibre();
                }
            }

            this.m_pGMov.VeAPunto(this.PonEnModo_MOD_HUYENDO_ZONA_ATROPELLO_DescPosEscape, this.GetVel(true, false), true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, false, TTipoMovilidad.TMOV_ALEMAN, 75U);
        }
    }

    /// <summary>
    /// A move that fails ends the state the same way as one that succeeds. For this mode,
    /// FinDeEstado only acts if a script was interrupted.
    /// </summary>
    private void Run_MOD_HUYENDO_ZONA_ATROPELLO()
    {
        CGestorMovimiento.TEstadoEjec estado = this.m_pGMov.GetEstado();

        if (estado == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || estado == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
        {
            this.FinDeEstado();
        }
    }

    /// <summary>
    /// The mode is restored before FinDeEstado, so the dispatch there sees the previous mode, not
    /// the current one.
    /// </summary>
    private void PonEnEstado_ANTERIOR_AL_ESTADO_ACTUAL()
    {
        this.m_ModoGlobal = this.m_ModoGlobalEstadoAnterior;
        this.FinDeEstado();
    }

    /// <summary>
    /// Maps the current logical posture to the entry sub-state of MOD_ATONTADO. Any logical state
    /// not listed, such as EL_INVALIDO, keeps the ATN_DE_PIE default.
    /// </summary>
    private CAliadoScript.TEstadosAtontado GetEstado_MOD_ATONTADO_APartirEstadoLogico()
    {
        CAliadoScript.TEstadosAtontado result = CAliadoScript.TEstadosAtontado.ATN_DE_PIE;
        CGestorEstadosLogicos.TEstadoLogico estadoLogico = this.m_pBicho.GetGEL().GetEstadoLogico();

        switch (estadoLogico)
        {
        case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
            result = CAliadoScript.TEstadosAtontado.ATN_DE_PIE;
            break;

        case CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO:
            result = CAliadoScript.TEstadosAtontado.ATN_ARRODILLADO;
            break;

        case CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO:
            result = CAliadoScript.TEstadosAtontado.ATN_TUMBADO;
            break;

        case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO:
            result = CAliadoScript.TEstadosAtontado.ATN_ARRODILLADO;
            break;

        case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_LATERAL:
            result = CAliadoScript.TEstadosAtontado.ATN_DE_PIE;
            break;

        // EL_AGACHADO maps to ATN_TUMBADO, not ATN_ARRODILLADO.
        case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
            result = CAliadoScript.TEstadosAtontado.ATN_TUMBADO;
            break;

        case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_ABAJO:
            result = CAliadoScript.TEstadosAtontado.ATN_ARRODILLADO;
            break;

        case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_LATERAL:
            result = CAliadoScript.TEstadosAtontado.ATN_DE_PIE;
            break;

        case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_DE_PIE:
            result = CAliadoScript.TEstadosAtontado.ATN_DE_PIE;
            break;

        case CGestorEstadosLogicos.TEstadoLogico.EL_MEDIA_ALTURA:
            result = CAliadoScript.TEstadosAtontado.ATN_DE_PIE;
            break;

        case CGestorEstadosLogicos.TEstadoLogico.EL_VIGILANDO_VENTANA:
            result = CAliadoScript.TEstadosAtontado.ATN_DE_PIE;
            break;

        case CGestorEstadosLogicos.TEstadoLogico.EL_BUSCANDO_EN_VENTANA:
            result = CAliadoScript.TEstadosAtontado.ATN_DE_PIE;
            break;
        }

        return result;
    }

    /// <summary>
    /// Called when a state completes. An interrupted script takes priority over the mode dispatch.
    /// </summary>
    private void FinDeEstado()
    {
        if (this.m_bHeInterrumpidoScript)
        {
            // m_bNuncaMasVolverAlScript suppresses the resume, but the interrupted flag is still
            // cleared. The ally then does not return to the script.
            if (!this.m_bNuncaMasVolverAlScript)
            {
                this.Pri_ContinuaScript();
            }

            this.m_bHeInterrumpidoScript = false;
        }
        else
        {
            switch (this.m_ModoGlobal)
            {
            // In MOD_SCRIPT a finished state moves straight on to the next script line.
            case CAliadoScript.TModoGlobal.MOD_SCRIPT:
                this.Pri_InterpretaLineaActualDeScript();
                break;

            case CAliadoScript.TModoGlobal.MOD_INICIO:
            case CAliadoScript.TModoGlobal.MOD_INDEPENDIENTE:
            case CAliadoScript.TModoGlobal.MOD_EJECUTANDO_ORDEN:
                this.PonEnEstado_STI_HACIENDO_NADA();
                break;
            // These modes run their own Run_ logic, so a finished state needs no follow-up.
            case CAliadoScript.TModoGlobal.MOD_MUERTO:
            case CAliadoScript.TModoGlobal.MOD_ATONTADO:
            case CAliadoScript.TModoGlobal.MOD_ATADO_Y_AMORDAZADO:
            case CAliadoScript.TModoGlobal.MOD_HUYENDO_ZONA_ATROPELLO:
                break;
            }
        }
    }

    /// <summary>
    /// Only raises m_bFinDeEstado_Pendiente and does not call FinDeEstado itself. This is unlike
    /// the direct FinDeEstado calls in the script interpreter.
    /// </summary>
    private void FinDeEstado_SiguienteVuelta()
    {
        this.m_bFinDeEstado_Pendiente = true;
    }

    /// <summary>
    /// Aborting a state start is handled exactly like a deferred end of state.
    /// </summary>
    private void AbortaPonEnEstado()
    {
        this.FinDeEstado_SiguienteVuelta();
    }

    private bool SoyRyan()
    {
        // Tests bit 1 of the creature's special mission flags.
        return this.m_pBicho.GetFlagsEspecialMision().IsSet(1U);
    }

    private bool SoyBazokero()
    {
        return this.m_bSoyBazokero;
    }

    private void Pri_FinalizaScript()
    {
    }

    /// <summary>
    /// Advances the script when that is wanted, then maps the current line type to a PonEnEstado_
    /// call. With no script, or at the end of the script, the ally is set to STI_HACIENDO_NADA.
    /// </summary>
    private void Pri_InterpretaLineaActualDeScript()
    {
        if (this.m_pSigueScript.TieneScript())
        {
            if (this.m_bAvanzarScript)
            {
                // m_bScriptTrasScript is a one-shot skip. It is consumed in place of one advance,
                // so the first line of a newly set script is not skipped.
                if (!this.m_bScriptTrasScript)
                {
                    this.m_pSigueScript.AvanzarScript(this.m_StScript);
                }
                else
                {
                    this.m_bScriptTrasScript = false;
                }
            }

            // m_bAvanzarScript is reset to true here, so a false left by Pri_ContinuaScript holds
            // back only one advance. That makes the current line run again after a resume.
            this.m_bAvanzarScript = true;

            if (!this.m_pSigueScript.IsAtEnd)
            {
                CScript.TTipoLinea linea = this.m_pSigueScript.LineaAct_GetTipo();

                switch (linea)
                {
                case CScript.TTipoLinea.TL_ASOMA_POR_TRANSFER:
                case CScript.TTipoLinea.TL_DEJA_DE_ASOMARTE:
                    this.AbortaPonEnEstado();
                    break;

                case CScript.TTipoLinea.TL_ESPERAR_TIEMPO:
                    this.PonEnEstado_STS_ESPERANDO(this.m_pSigueScript.LineaAct_GetTiempo_Espera());
                    break;

                case CScript.TTipoLinea.TL_ESPERAR_INFINITO:
                    // -1 is passed as the wait time for the endless wait.
                    this.PonEnEstado_STS_ESPERANDO(-1);
                    break;

                case CScript.TTipoLinea.TL_IRAPOS:
                case CScript.TTipoLinea.TL_IRAPOSPREDEF:
                    // m_Linea is reset before it is filled, so fields this line does not set do
                    // not carry over from an earlier line.
                    this.m_Linea.Reset();
                    this.m_pSigueScript.LineaAct_GetDatosIrAPos(this.m_Linea);
                    CGestorEstadosLogicos.TEstadoLogico eSTANCE;

                    // A line without a logical state keeps the creature's current one.
                    if (this.m_Linea.EstadoLogico != CGestorEstadosLogicos.TEstadoLogico.EL_INVALIDO)
                    {
                        eSTANCE = this.m_Linea.EstadoLogico;
                    }
                    else
                    {
                        eSTANCE = this.m_pBicho.GetGEL().GetEstadoLogico();
                    }

                    // A named position takes priority. The plain descriptor is used only when no
                    // position was given.
                    if (this.m_Linea.pPosicion != null)
                    {
                        this.PonEnEstado_STS_YENDO_ENGANCHANDOSE_A_POSICION(this.m_Linea.pPosicion, this.m_Linea.bCorriendo, this.m_Linea.bSlow, eSTANCE);
                    }
                    else
                    {
                        this.PonEnEstado_STS_YENDO_A_POSICION(this.m_Linea.pDPos, this.m_Linea.bCorriendo, this.m_Linea.bSlow, eSTANCE);
                    }

                    break;
                case CScript.TTipoLinea.TL_ENGANCHA_POSICION:
                    this.PonEnEstado_STS_ENGANCHANDOSE_A_POSICION(this.m_pSigueScript.LineaAct_GetPosicion_Engancha());
                    break;

                case CScript.TTipoLinea.TL_DISPARA_POS:
                    TDescriptorPosicion DescPosDisparo = this.m_pSigueScript.LineaAct_GetDPos_DisparaPos();
                    // With no shot position, the line is ended through the deferred flag instead
                    // of shooting.
                    if (DescPosDisparo != null)
                    {
                        this.PonEnEstado_STS_DISPARANDO(DescPosDisparo);
                    }
                    else
                    {
                        this.AbortaPonEnEstado();
                    }
                    break;

                case CScript.TTipoLinea.TL_DISPARA_MATA:
                    this.m_TargetDisparoScript.Reset();
                    this.m_pSigueScript.LineaAct_GetTarget_DisparaMata(this.m_TargetDisparoScript);

                    // A victim takes priority over the target's descriptor position.
                    if (this.m_TargetDisparoScript.pVictima != null)
                    {
                        this.PonEnEstado_STS_DISPARANDO(this.m_TargetDisparoScript.pVictima);
                    }
                    else
                    {
                        this.PonEnEstado_STS_DISPARANDO(this.m_TargetDisparoScript.DPos);
                    }
                    break;

                case CScript.TTipoLinea.TL_USA_RUTA:
                    this.m_szNombreRuta = this.m_pSigueScript.LineaAct_GetNombreRuta_UsaRuta();
                    // The route is looked up by the stored name, and the result is passed on
                    // without a check.
                    CRuta pRuta = Globals.g_pMundo.GetIntendencia().GetRuta(this.m_szNombreRuta);
                    this.PonEnEstado_STS_SIGUIENDO_RUTA(pRuta);
                    break;

                case CScript.TTipoLinea.TL_SE_FANTASMA:
                    // The creature's list flags are saved before it is removed from the lists.
                    // TL_NOSEAS_FANTASMA reinserts it into the same lists from m_uFlagsListas, so
                    // the two lines must come in that order.
                    this.m_uFlagsListas = this.m_pBicho.GetFlagsListas();
                    Globals.g_pMundo.SacaBichoDeListas(this.m_pBicho, this.m_uFlagsListas, true);
                    this.m_pBicho.SetPintable(false);
                    this.FinDeEstado_SiguienteVuelta();
                    break;

                case CScript.TTipoLinea.TL_NOSEAS_FANTASMA:
                    Globals.g_pMundo.MeteBichoEnListas(this.m_pBicho, this.m_uFlagsListas, true);
                    this.m_pBicho.SetPintable(true);
                    this.FinDeEstado_SiguienteVuelta();
                    break;

                case CScript.TTipoLinea.TL_SET_ESTADO_LOGICO:
                    CGestorEstadosLogicos.TEstadoLogico eSTANCE_SET = this.m_pSigueScript.LineaAct_GetEstadoLogico_SetEstadoLogico();
                    
                    // The state change runs only for a valid target that differs from the current
                    // state. Otherwise the line simply ends on the deferred flag.
                    if (eSTANCE_SET != CGestorEstadosLogicos.TEstadoLogico.EL_INVALIDO && this.m_pBicho.GetGEL().GetEstadoLogico() != eSTANCE_SET)
                    {
                        this.PonEnEstado_STS_CAMBIANDO_DE_ESTADO_LOGICO(eSTANCE_SET);
                    }
                    else
                    {
                        this.FinDeEstado_SiguienteVuelta();
                    }
                        
                    break;

                case CScript.TTipoLinea.TL_SET_ANGULO:
                    TAngulo AnguloLinea = this.m_pSigueScript.LineaAct_GetAngulo_SetAngulo();
                    this.PonEnEstado_STS_ANGULANDOSE(AnguloLinea);
                    break;

                case CScript.TTipoLinea.TL_SET_EL_VENTANA_LATERAL:
                    CBicho pVentanaLateral = this.m_pSigueScript.LineaAct_GetTransfer_SetEL();
                    this.PonEnEstado_STS_APOSTANDOSE(pVentanaLateral, CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_LATERAL);
                    break;

                case CScript.TTipoLinea.TL_SET_EL_VENTANA_ABAJO:
                    CBicho pVentanaAbajo = this.m_pSigueScript.LineaAct_GetTransfer_SetEL();
                    this.PonEnEstado_STS_APOSTANDOSE(pVentanaAbajo, CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO);
                    break;

                case CScript.TTipoLinea.TL_PARAPETARSE_ABAJO:
                    this.PonEnEstado_STS_CAMBIANDO_DE_ESTADO_LOGICO(CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_ABAJO);
                    break;

                case CScript.TTipoLinea.TL_PARAPETARSE_LATERAL:
                    this.PonEnEstado_STS_CAMBIANDO_DE_ESTADO_LOGICO(CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_LATERAL);
                    break;

                case CScript.TTipoLinea.TL_VIGILA_ZONAPOSACT:
                    int nTiempoVigilarZona = this.m_pSigueScript.LineaAct_GetTiempo_VigilaZonaPosAct();
                    this.PonEnEstado_STS_VIGILANDO_ZONA(nTiempoVigilarZona);
                    break;

                case CScript.TTipoLinea.TL_SET_INVISIBLE:
                    // A true value clears the visibility flags in m_nFlagsVisibilidad, and a false
                    // value sets them.
                    if (this.m_pSigueScript.LineaAct_Get_SetInvisible())
                    {
                        this.m_pBicho.GetFlagsVisibilidad().Clear(this.m_nFlagsVisibilidad);
                    }
                    else
                    {
                        this.m_pBicho.GetFlagsVisibilidad().Set(this.m_nFlagsVisibilidad);
                    }

                    this.FinDeEstado_SiguienteVuelta();
                    break;

                case CScript.TTipoLinea.TL_PON_ANIM_COSTUMBRISTA:
                    // The descriptor is created once and then reused. Each such line overwrites
                    // every field before the state starts.
                    if (this.m_pAnimCostumbrista == null)
                    {
                        this.m_pAnimCostumbrista = new ANIM_COSTUMBRISTA_CHUSMA();
                    }

                    if (this.m_pAnimCostumbrista != null)
                    {
                        this.m_pAnimCostumbrista.iTiempoTotal = this.m_pSigueScript.LineaAct_GetTiempoTotal_Costumbrista();
                        // Animation names from the script are turned into sequence ids with
                        // ENUMSEC_FindByName.
                        this.m_pAnimCostumbrista.uAnim1 = CInfoAnim.ENUMSEC_FindByName(this.m_pSigueScript.LineaAct_GetAni1_Costumbrista(), false);
                        this.m_pAnimCostumbrista.uMinVecesAnim1 = (uint)this.m_pSigueScript.LineaAct_GetTime1Ani1_Costumbrista();
                        this.m_pAnimCostumbrista.uMaxVecesAnim1 = (uint)this.m_pSigueScript.LineaAct_GetTime2Ani1_Costumbrista();
                        this.m_pAnimCostumbrista.bHayTran1 = this.m_pSigueScript.LineaAct_HayTransicion1_Costumbrista();
                        this.m_pAnimCostumbrista.uTran1 = CInfoAnim.ENUMSEC_FindByName(this.m_pSigueScript.LineaAct_GetTransicion1_Costumbrista(), false);
                        this.m_pAnimCostumbrista.bHayAnim2 = this.m_pSigueScript.LineaAct_HayAni2_Costumbrista();
                        this.m_pAnimCostumbrista.uAnim2 = CInfoAnim.ENUMSEC_FindByName(this.m_pSigueScript.LineaAct_GetAni2_Costumbrista(), false);
                        this.m_pAnimCostumbrista.uMinVecesAnim2 = (uint)this.m_pSigueScript.LineaAct_GetTime1Ani2_Costumbrista();
                        this.m_pAnimCostumbrista.uMaxVecesAnim2 = (uint)this.m_pSigueScript.LineaAct_GetTime2Ani2_Costumbrista();
                        this.m_pAnimCostumbrista.bHayTran2 = this.m_pSigueScript.LineaAct_HayTransicion2_Costumbrista();
                        this.m_pAnimCostumbrista.uTran2 = CInfoAnim.ENUMSEC_FindByName(this.m_pSigueScript.LineaAct_GetTransicion2_Costumbrista(), false);
                        this.PonEnEstado_STS_PON_ANIM_COSTUMBRISTA();
                    }

                    break;

                case CScript.TTipoLinea.TL_PON_ANIMSECUENCIA:
                    this.m_pSigueScript.LineaAct_GetDatosPonAnimSecuencia(this.m_AnimSec);
                    // The second argument is the negation of bMantener.
                    this.PonEnEstado_STS_LANZANDO_SECUENCIA(this.m_AnimSec.pszNombre, !this.m_AnimSec.bMantener);
                    break;

                case CScript.TTipoLinea.TL_EMERGER:
                    this.PonEnEstado_STS_EMERGIENDO();
                    break;

                case CScript.TTipoLinea.TL_PON_VARIACION_ANDAR:
                    this.m_pBicho.GetMotor().SetVariacionModoAndar(ClassVariacionesAndar.GetVariacionAndarString(this.m_pSigueScript.LineaAct_GetVariacionAndar()));
                    // These two cases call FinDeEstado directly rather than deferring it. In
                    // MOD_SCRIPT the next line is therefore interpreted within this same call,
                    // recursively.
                    this.FinDeEstado();
                    break;

                case CScript.TTipoLinea.TL_QUITA_VARIACION_ANDAR:
                    this.m_pBicho.GetMotor().SetVariacionModoAndar(0U);
                    this.FinDeEstado();
                    break;

                // Any other line type, including ones this interpreter does not handle, ends
                // through the deferred flag.
                default:
                    this.AbortaPonEnEstado();
                    break;
                }
            }
            else
            {
                this.PonEnEstado_STI_HACIENDO_NADA();
            }
        }
        else
        {
            this.PonEnEstado_STI_HACIENDO_NADA();
        }
    }

    /// <summary>
    /// Returns false when the creature is not hooked to a position or that position has no target
    /// zone. Otherwise it reports that zone's TieneAlemanes.
    /// </summary>
    private bool Pri_CompruebaHayAlemanesEnLaZona()
    {
        bool result = false;
        CPosicion pPosicionEnganchado = this.m_pBicho.GetPosicionEnganchado();

        if (pPosicionEnganchado != null && pPosicionEnganchado.GetZonaTarget() != null)
        {
            result = pPosicionEnganchado.GetZonaTarget().TieneAlemanes();
        }

        return result;
    }

    /// <summary>
    /// Only changes m_bActivadoCache. Repeating the same value leaves it as it is.
    /// </summary>
    private void Pri_ActivaCache(bool bActiva)
    {
        if (bActiva)
        {
            if (!this.m_bActivadoCache)
            {
                this.m_bActivadoCache = true;
            }
        }
        else if (this.m_bActivadoCache)
        {
            this.m_bActivadoCache = false;
        }
    }

    /// <summary>
    /// Returns true only for the call that actually interrupts. While already interrupted, or with
    /// no script, it returns false and does nothing.
    /// </summary>
    private bool Pri_InterrumpeScript()
    {
        bool result = false;

        if (!this.m_bHeInterrumpidoScript && this.m_pSigueScript.TieneScript())
        {
            this.m_bHeInterrumpidoScript = true;
            this.m_pSigueScript.InterrumpeScript();
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Resumes the script and sends the ally back to where the script left off. It returns false
    /// and does nothing when there is no script.
    /// </summary>
    private bool Pri_ContinuaScript()
    {
        bool result = false;

        if (this.m_pSigueScript.TieneScript())
        {
            this.m_pSigueScript.RecontinuaScript();
            // This prevents the next Pri_InterpretaLineaActualDeScript call from advancing, so the
            // line that was interrupted runs again once the ally is back.
            this.m_bAvanzarScript = false;
            CPosicion pPosPredefParaRecontinuarConScript = this.m_pSigueScript.GetPosPredefParaRecontinuarConScript();

            if (pPosPredefParaRecontinuarConScript != null)
            {
                // A predefined resume position is reached at a run, in the normal logical state.
                this.PonEnEstado_STS_YENDO_ENGANCHANDOSE_A_POSICION(pPosPredefParaRecontinuarConScript, true, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
            }
            else
            {
                TDescriptorPosicion posParaRecontinuarConScript = this.m_pSigueScript.GetPosParaRecontinuarConScript();
                // Otherwise the ally walks to the stored descriptor in its current logical state
                // and ends facing the stored angle.
                bool bCorriendo = false;
                CGestorEstadosLogicos.TEstadoLogico estadoLogico = this.m_pBicho.GetGEL().GetEstadoLogico();
                TAngulo angParaRecontinuarConScript = this.m_pSigueScript.GetAngParaRecontinuarConScript();
                this.PonEnEstado_STS_YENDO_A_POSICION(posParaRecontinuarConScript, bCorriendo, false, estadoLogico, angParaRecontinuarConScript);
            }

            result = true;
        }

        return result;
    }

    /// <summary>
    /// Defaults to true. It can return false only in MOD_INDEPENDIENTE: during the two RYAN states,
    /// or as a prisoner whose sub-state is SSTI_PRI_INACTIVO.
    /// </summary>
    private bool Pri_CondicionesValidasParaEjecutarOrdenUsuario()
    {
        bool result = true;

        if (this.m_ModoGlobal == CAliadoScript.TModoGlobal.MOD_INDEPENDIENTE)
        {
            // Independent states not listed here keep the true default.
            switch (this.m_EstadoIndep)
            {
            case CAliadoScript.TEstadoIndep.STI_HACIENDO_NADA:
            case CAliadoScript.TEstadoIndep.STI_APOSTADO:
            case CAliadoScript.TEstadoIndep.STI_APOSTADO_VENTANA:
            case CAliadoScript.TEstadoIndep.STI_DISPARANDO:
            case CAliadoScript.TEstadoIndep.STI_MATANDO_A_BICHO:
            case CAliadoScript.TEstadoIndep.STI_GIRA_HACIA_SONIDO:
                result = true;
                break;

            case CAliadoScript.TEstadoIndep.STI_RYAN_RETORCIENDOSE_DE_DOLOR:
            case CAliadoScript.TEstadoIndep.STI_RYAN_SIENDO_CURADO:
                result = false;
                break;

            case CAliadoScript.TEstadoIndep.STI_PRISIONERO:
                if (this.m_SubEstadoIndep == CAliadoScript.TSubEstadoIndep.SSTI_PRI_INACTIVO)
                {
                    result = false;
                }

                break;
            }
        }

        return result;
    }
}
