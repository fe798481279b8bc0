/*
 * Runs a script line by line for a character under user control, as a state machine polled once
 * per tick. EjecutaLineaScript reads the current line from the CSigueScript follower and turns it
 * into a TEstadoScript state through PonScript, which gives the matching order to the
 * CComporUsuario behaviour or to the character's motor. Run then watches the movement manager, the
 * motor, a wait counter or an animation counter, and reads the next line when the order completes.
 * m_uSiguienteEstadoScript chains a second order after the first, and m_bSinOrdenScript marks
 * lines whose effect was immediate. The expected call order is Init, Attach, SetNuevoScript, then
 * Run each tick, with Serialise saving or restoring the whole state.
 */
using UnityEngine;
using static CMotor;
using static CScript;
using static CGestorMovimiento;
using static CGestorEstadosLogicos;

/// <summary>
/// Clase que se responsabiliza de la ejecución un script concreto. Es usado por el comportamiento de
/// usuario, para que pueda hacer la conversión entre la asignación de un script concreto con la que actúa
/// por defecto (siguiendo al puntero).
/// </summary>
public class CUsuarioScript : ISavRWSerialise
{
    /// <summary>
    /// Kind of order in progress; NINGUNO is the zero value and means no script is running, which
    /// EstamosEnScript and the "!= 0" checks on the chained state rely on. Values are saved as a
    /// byte.
    /// </summary>
    private enum TEstadoScript
    {
        NINGUNO,
        ESPERANDO,
        IRAPOSICION,
        ENGANCHAPOSICION,
        USANDORUTA,
        CAMBIANDOESTADOLOGICO,
        GIRANDO,
        ENSECUENCIA,
        SUBIENDOPOSTE,
        BAJANDOPOSTE,
        YENDOAPOSTE,
        ENGANCHANDOPOSTE
    }

    /// <summary>
    /// Set by Init once the follower exists; End only releases variables when it is set.
    /// </summary>
    private bool m_bOk;

    private CBicho m_pBicho;

    private CComporUsuario m_pComporUsuario;

    private TEstadoScript m_uEstadoScript;

    /// <summary>
    /// State to enter when the current order completes; NINGUNO means the next script line is read
    /// instead.
    /// </summary>
    private TEstadoScript m_uSiguienteEstadoScript;

    /// <summary>
    /// Ticks left in an ESPERANDO state, decremented by RunScriptEspera; -1 together with
    /// m_bEsperarInfinito marks an endless wait.
    /// </summary>
    private int m_iTiempoEspera;

    /// <summary>
    /// Run flag taken from a go-to-position line and passed to VeteAPunto and VeYEnganchaAPosicion.
    /// </summary>
    private bool m_bCorriendo;

    /// <summary>
    /// Logical state applied when entering CAMBIANDOESTADOLOGICO.
    /// </summary>
    private TEstadoLogico m_EstadoLogico;

    private TDescriptorPosicion m_PosDestino = new TDescriptorPosicion();

    /// <summary>
    /// Passed to the follower when a script is assigned or advanced, and exposed through
    /// GetEstadoScript; BorraVars leaves it marked available for scripts.
    /// </summary>
    private TStScript m_EstadoScript = new TStScript();

    private CPosicion m_pPosicionEnganchar;

    private TAngulo m_AnguloObjetivo;

    /// <summary>
    /// Animation sequence index; uint.MaxValue means no sequence.
    /// </summary>
    private uint m_uSecuencia;

    private bool m_bRepetirAnimacion;

    /// <summary>
    /// Ticks left in the current animation sequence, loaded from the sequence length by PonScript.
    /// </summary>
    private int m_iTiempoAnimacion;

    private bool m_bEsperarInfinito;

    private CRuta m_pRuta;

    private CSigueScript m_pSigueScript;

    /// <summary>
    /// False right after a script is assigned, so the first line is executed without advancing the
    /// follower; true for every later line.
    /// </summary>
    private bool m_bAvanzar;

    /// <summary>
    /// Set when the last line took effect at once with nothing to wait for, so the next Run reads
    /// the following line directly.
    /// </summary>
    private bool m_bSinOrdenScript;

    private CBicho m_pPoste;

    /// <summary>
    /// Remembers that the character had FL_CUR_MANEJABLE before a no-control line cleared it, so a
    /// control line only restores the flag in that case.
    /// </summary>
    private bool m_bEstabaManejable;

    private bool m_bFantasma;

    /// <summary>
    /// List flags saved when the character becomes a ghost, used to put it back into the same
    /// lists.
    /// </summary>
    private uint m_uFlagsListas;

    public CUsuarioScript()
    {
        m_bOk = false;
    }

    /// <summary>
    /// Resets everything through End, then creates the follower and returns its Init result; m_bOk
    /// is set true whatever that result is.
    /// </summary>
    public virtual int Init(CMsb pMsb)
    {
        End();
        m_pSigueScript = new CSigueScript();
        int result;
        if (m_pSigueScript != null)
        {
            result = m_pSigueScript.Init();
            m_bOk = true;
        }
        else
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Releases the follower only after a successful Init, then returns every field to its default
    /// through BorraVars.
    /// </summary>
    public virtual void End()
    {
        if (IsOk())
        {
            LiberaVars();
        }
        BorraVars();
        m_bOk = false;
    }

    /// <summary>
    /// Called each tick. An instant line is followed at once by the next one; otherwise the state
    /// chooses what to poll: the movement manager, the motor for pole climbing, the wait counter or
    /// the animation counter.
    /// </summary>
    public virtual void Run()
    {
        if (m_bSinOrdenScript)
        {
            EjecutaLineaScript();
            return;
        }
        switch (m_uEstadoScript)
        {
            case TEstadoScript.ESPERANDO:
                {
                    RunScriptEspera();
                    break;
                }
            case TEstadoScript.IRAPOSICION:
            case TEstadoScript.ENGANCHAPOSICION:
            case TEstadoScript.USANDORUTA:
            case TEstadoScript.CAMBIANDOESTADOLOGICO:
            case TEstadoScript.GIRANDO:
            // Walking to a pole is a VeteAPunto order, so its completion comes from the movement
            // manager rather than the motor.
            case TEstadoScript.YENDOAPOSTE:
                {
                    RunScriptGestorMovimiento();
                    break;
                }
            case TEstadoScript.SUBIENDOPOSTE:
            case TEstadoScript.BAJANDOPOSTE:
            // Pole climbing and descent are motor orders, so their completion is read from the
            // motor state.
            case TEstadoScript.ENGANCHANDOPOSTE:
                {
                    RunScriptMotor();
                    break;
                }
            case TEstadoScript.ENSECUENCIA:
                {
                    RunScriptSecuenciaAnimacion();
                    break;
                }
            case TEstadoScript.NINGUNO:
                {
                    break;
                }
            // Any value outside the enum ends the script.
            default:
                {
                    FinalizaScript();
                    break;
                }
        }
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    /// <summary>
    /// Binds the follower to the character first and keeps the behaviour and character only if that
    /// returns 0; EjecutaLineaScript and PonScript dereference both, so Attach must succeed before
    /// a script is set. Requires Init.
    /// </summary>
    public virtual int Attach(CBicho pBicho, CComporUsuario Comportamiento)
    {
        int result = m_pSigueScript.Attach(pBicho);
        if (result == 0)
        {
            m_pComporUsuario = Comportamiento;
            m_pBicho = pBicho;
        }
        return result;
    }

    public virtual void Detach()
    {
        m_pSigueScript.Detach();
    }

    /// <summary>
    /// PonScript with NINGUNO also stops the behaviour through Para, and clearing the chained state
    /// keeps a pending order from firing later.
    /// </summary>
    private void FinalizaScript()
    {
        PonScript(TEstadoScript.NINGUNO);
        m_uSiguienteEstadoScript = TEstadoScript.NINGUNO;
    }

    /// <summary>
    /// Same reset as FinalizaScript, but skipped when no script is active, so an idle character's
    /// behaviour is not stopped.
    /// </summary>
    public void InterrumpeScripting()
    {
        if (EstamosEnScript())
        {
            PonScript(TEstadoScript.NINGUNO);
            m_uSiguienteEstadoScript = TEstadoScript.NINGUNO;
        }
    }

    public bool EstamosEnScript()
    {
        return m_uEstadoScript != 0;
    }

    /// <summary>
    /// Reads the next line, sets the fields its order needs and enters the matching state. Lines
    /// with an immediate effect set m_bSinOrdenScript and usually put ESPERANDO with zero wait
    /// directly, without PonScript, so EstamosEnScript stays true until the next Run reads on. A
    /// missing script or the end of the script finishes scripting.
    /// </summary>
    private void EjecutaLineaScript()
    {

        // Cleared first so that only lines which set it again count as instant.
        m_bSinOrdenScript = false;
        // Any running behaviour order is stopped before the next line is applied.
        m_pComporUsuario.Para();
        if (m_pSigueScript.TieneScript())
        {
            // The first line after SetNuevoScript is executed in place; later calls step the
            // follower forward first.
            if (m_bAvanzar)
            {
                m_pSigueScript.AvanzarScript(m_EstadoScript);
            }
            if (!m_pSigueScript.IsAtEnd)
            {
                TTipoLinea tTipoLinea = m_pSigueScript.LineaAct_GetTipo();
                switch (tTipoLinea)
                {
                    case TTipoLinea.TL_ESPERAR_TIEMPO:
                        {
                            m_iTiempoEspera = m_pSigueScript.LineaAct_GetTiempo_Espera();
                            m_bEsperarInfinito = false;
                            PonScript(TEstadoScript.ESPERANDO);
                            break;
                        }
                    case TTipoLinea.TL_ESPERAR_INFINITO:
                        {
                            // RunScriptEspera never counts this down, so only an interruption or a
                            // new script leaves this wait.
                            m_iTiempoEspera = -1;
                            m_bEsperarInfinito = true;
                            PonScript(TEstadoScript.ESPERANDO);
                            break;
                        }
                    case TTipoLinea.TL_IRAPOS:
                    case TTipoLinea.TL_IRAPOSPREDEF:
                        {
                            CScript.TDatosLineaIrAPos tDatosLineaIrAPos = new CScript.TDatosLineaIrAPos();
                            m_pSigueScript.LineaAct_GetDatosIrAPos(tDatosLineaIrAPos);
                            m_bCorriendo = tDatosLineaIrAPos.bCorriendo;
                            // Starts from the character's current logical state, is overridden by
                            // the line's state when valid, and any value other than zero or
                            // EL_AGACHADO becomes EL_NORMAL before moving.
                            m_EstadoLogico = m_pBicho.GetGEL().GetEstadoLogico();
                            if (tDatosLineaIrAPos.EstadoLogico != TEstadoLogico.EL_INVALIDO)
                            {
                                m_EstadoLogico = tDatosLineaIrAPos.EstadoLogico;
                            }
                            if (m_EstadoLogico != 0 && m_EstadoLogico != TEstadoLogico.EL_AGACHADO)
                            {
                                m_EstadoLogico = TEstadoLogico.EL_NORMAL;
                            }
                            // Two-step order: the logical state change runs first, and when the
                            // movement manager reports it done RunScriptGestorMovimiento enters
                            // the chained hook or go-to state.
                            if (tDatosLineaIrAPos.pPosicion != null)
                            {
                                m_pPosicionEnganchar = tDatosLineaIrAPos.pPosicion;
                                PonScript(TEstadoScript.CAMBIANDOESTADOLOGICO);
                                m_uSiguienteEstadoScript = TEstadoScript.ENGANCHAPOSICION;
                            }
                            else
                            {
                                m_PosDestino.CopyFrom(tDatosLineaIrAPos.pDPos);
                                PonScript(TEstadoScript.CAMBIANDOESTADOLOGICO);
                                m_uSiguienteEstadoScript = TEstadoScript.IRAPOSICION;
                            }
                            break;
                        }
                    case TTipoLinea.TL_ENGANCHA_POSICION:
                        {
                            m_pPosicionEnganchar = m_pSigueScript.LineaAct_GetPosicion_Engancha();
                            // PonScript returns 1 when the behaviour refuses the order, which ends
                            // the script.
                            if (PonScript(TEstadoScript.ENGANCHAPOSICION) == 1)
                            {
                                FinalizaScript();
                            }
                            break;
                        }
                    case TTipoLinea.TL_USA_RUTA:
                        {
                            string pszNombre = m_pSigueScript.LineaAct_GetNombreRuta_UsaRuta();
                            // The route is looked up by name in the world's stock; the result goes
                            // straight to SigueRutaConcreta.
                            m_pRuta = Globals.g_pMundo.GetIntendencia().GetRuta(pszNombre);
                            if (PonScript(TEstadoScript.USANDORUTA) == 1)
                            {
                                FinalizaScript();
                            }
                            break;
                        }
                    case TTipoLinea.TL_SET_ESTADO_LOGICO:
                        {
                            TEstadoLogico tEstadoLogico = m_pSigueScript.LineaAct_GetEstadoLogico_SetEstadoLogico();
                            // An invalid state, or one the character already has, leaves nothing
                            // to wait for.
                            if (tEstadoLogico != TEstadoLogico.EL_INVALIDO && m_pBicho.GetGEL().GetEstadoLogico() != tEstadoLogico)
                            {
                                m_EstadoLogico = tEstadoLogico;
                                PonScript(TEstadoScript.CAMBIANDOESTADOLOGICO);
                            }
                            else
                            {
                                // No order to wait for: the line counts as instant, and ESPERANDO
                                // with zero wait keeps the script marked active until the next Run
                                // reads on.
                                m_bSinOrdenScript = true;
                                m_iTiempoEspera = 0;
                                m_uEstadoScript = TEstadoScript.ESPERANDO;
                            }
                            break;
                        }
                    case TTipoLinea.TL_SET_ANGULO:
                        {
                            m_AnguloObjetivo.CopyFrom(m_pSigueScript.LineaAct_GetAngulo_SetAngulo());
                            PonScript(TEstadoScript.GIRANDO);
                            break;
                        }
                    case TTipoLinea.TL_SET_INVISIBLE:
                        {
                            // Hiding clears bit 1 of the visibility flags; showing sets it again
                            // except for the ID_WHISKY and ID_WILSON allies, whose flag is left
                            // unchanged.
                            if (m_pSigueScript.LineaAct_Get_SetInvisible())
                            {
                                m_pBicho.GetFlagsVisibilidad().Clear(1);
                            }
                            else if (IdAliado.GetIdAliadoPorBicho(m_pBicho) != IdAliado.Val.ID_WHISKY && IdAliado.GetIdAliadoPorBicho(m_pBicho) != IdAliado.Val.ID_WILSON)
                            {
                                m_pBicho.GetFlagsVisibilidad().Set(1);
                            }
                            m_bSinOrdenScript = true;
                            m_iTiempoEspera = 0;
                            m_uEstadoScript = TEstadoScript.ESPERANDO;
                            break;
                        }
                    case TTipoLinea.TL_PON_ANIMSECUENCIA:
                        {
                            CScript.TDatosLineaPonAnimSecuencia tDatosLineaPonAnimSecuencia = new CScript.TDatosLineaPonAnimSecuencia();
                            m_pSigueScript.LineaAct_GetDatosPonAnimSecuencia(tDatosLineaPonAnimSecuencia);
                            // Sequences are found by name; uint.MaxValue means not found, and the
                            // line is then skipped as instant.
                            m_uSecuencia = CInfoAnim.ENUMSEC_FindByName(tDatosLineaPonAnimSecuencia.pszNombre, false);
                            if (m_uSecuencia != uint.MaxValue)
                            {
                                m_bRepetirAnimacion = tDatosLineaPonAnimSecuencia.bMantener;
                                PonScript(TEstadoScript.ENSECUENCIA);
                            }
                            else
                            {
                                m_bSinOrdenScript = true;
                                m_iTiempoEspera = 0;
                                m_uEstadoScript = TEstadoScript.ESPERANDO;
                            }
                            break;
                        }
                    case TTipoLinea.TL_TELEPORT:
                        {
                            TDescriptorPosicion tDescriptorPosicion = m_pSigueScript.LineaAct_GetDPos_Teleport();
                            TAngulo aAng = m_pBicho.GetAngulo();
                            // Moves at once, keeping the current angle and taking the scene index
                            // from the destination sector; only the instant flag is set and the
                            // current state is left as it was.
                            m_pBicho.Teleport(tDescriptorPosicion.Posicion, aAng, (uint)tDescriptorPosicion.pSector.GetIndiceEscenario(), tDescriptorPosicion.pSector, true);
                            m_bSinOrdenScript = true;
                            break;
                        }
                    case TTipoLinea.TL_ENGANCHA_POSTE:
                        {
                            // The pole is found by token and may be null; PonScript checks for
                            // that.
                            m_pPoste = Globals.g_pMundo.GetBichoPorToken(m_pSigueScript.LineaAct_GetNombrePoste(), true);
                            PonScript(TEstadoScript.YENDOAPOSTE);
                            break;
                        }
                    case TTipoLinea.TL_BAJA_DE_POSTE:
                        {
                            PonScript(TEstadoScript.BAJANDOPOSTE);
                            break;
                        }
                    case TTipoLinea.TL_SUBE_POSTE:
                        {
                            PonScript(TEstadoScript.SUBIENDOPOSTE);
                            break;
                        }
                    case TTipoLinea.TL_SET_INSTANTANEO_ESTADO_LOGICO:
                        {
                            TEstadoLogico tEstadoLogico2 = m_pSigueScript.LineaAct_GetEstadoLogico_SetEstadoLogico();
                            if (tEstadoLogico2 != TEstadoLogico.EL_INVALIDO)
                            {
                                m_EstadoLogico = tEstadoLogico2;
                                // Applied at once through CambiaPosturaASaco instead of waiting
                                // for a logical state change order.
                                m_pComporUsuario.CambiaPosturaASaco(m_EstadoLogico, null);
                            }
                            m_iTiempoEspera = 0;
                            m_uEstadoScript = TEstadoScript.ESPERANDO;
                            m_bSinOrdenScript = true;
                            break;
                        }
                    case TTipoLinea.TL_SET_NO_CONTROLABLE:
                        {
                            if (m_pBicho.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_MANEJABLE))
                            {
                                m_bEstabaManejable = true;
                                m_pBicho.GetFlagsCursor().Clear(CBicho.TFlagsCursor.FL_CUR_MANEJABLE);
                            }
                            m_iTiempoEspera = 0;
                            m_uEstadoScript = TEstadoScript.ESPERANDO;
                            m_bSinOrdenScript = true;
                            break;
                        }
                    case TTipoLinea.TL_SET_CONTROLABLE:
                        {
                            if (m_bEstabaManejable)
                            {
                                m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_MANEJABLE);
                            }
                            m_iTiempoEspera = 0;
                            m_uEstadoScript = TEstadoScript.ESPERANDO;
                            m_bSinOrdenScript = true;
                            break;
                        }
                    case TTipoLinea.TL_SE_FANTASMA:
                        {
                            // Guarded so a repeated ghost line does not overwrite the saved list
                            // flags.
                            if (!m_bFantasma)
                            {
                                m_pBicho.SetPintable(false);
                                // Saved before removal so the reverse line can put the character
                                // back in the same lists.
                                m_uFlagsListas = m_pBicho.GetFlagsListas();
                                Globals.g_pMundo.SacaBichoDeListas(m_pBicho, m_uFlagsListas, true);
                                m_bFantasma = true;
                            }
                            m_iTiempoEspera = 0;
                            m_uEstadoScript = TEstadoScript.ESPERANDO;
                            m_bSinOrdenScript = true;
                            break;
                        }
                    case TTipoLinea.TL_NOSEAS_FANTASMA:
                        {
                            // Only undoes a ghost state this object created, using the flags saved
                            // then.
                            if (m_bFantasma)
                            {
                                m_pBicho.SetPintable(true);
                                Globals.g_pMundo.MeteBichoEnListas(m_pBicho, m_uFlagsListas, true);
                                m_bFantasma = false;
                            }
                            m_iTiempoEspera = 0;
                            m_uEstadoScript = TEstadoScript.ESPERANDO;
                            m_bSinOrdenScript = true;
                            break;
                        }
                    default:
                        {
                            m_bSinOrdenScript = true;
                            break;
                        }
                }
            }
            else
            {
                // The follower has reached the end of the script.
                FinalizaScript();
            }
            if (!m_bAvanzar)
            {
                m_bAvanzar = true;
            }
        }
        else
        {
            FinalizaScript();
        }
    }

    /// <summary>
    /// On completion it enters the chained state, clearing it so the next completion reads a new
    /// line; otherwise it reads the next line. A failure ends the script, and any other status
    /// keeps waiting.
    /// </summary>
    private void RunScriptGestorMovimiento()
    {

        CGestorMovimiento.TEstadoEjec estadoMovimiento = m_pComporUsuario.GetEstadoMovimiento();
        switch (estadoMovimiento)
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                {
                    if (m_uSiguienteEstadoScript != 0)
                    {
                        if (PonScript(m_uSiguienteEstadoScript) == 1)
                        {

                            // The chained order could not start.
                            FinalizaScript();

                        }

                        m_uSiguienteEstadoScript = TEstadoScript.NINGUNO;
                    }
                    else
                    {
                        EjecutaLineaScript();
                    }
                    break;
                }
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                {                    
                    FinalizaScript();
                    break;
                }
        }
    }

    /// <summary>
    /// Same completion handling as RunScriptGestorMovimiento, but driven by the motor state for
    /// pole climbing.
    /// </summary>
    private void RunScriptMotor()
    {
        switch (m_pBicho.GetMotor().GetEstado())
        {
            case TEstado.ST_CUMPLIDO:
                {
                    if (m_uSiguienteEstadoScript != 0)
                    {
                        if (PonScript(m_uSiguienteEstadoScript) == 1)
                        {

                            FinalizaScript();

                        }

                        m_uSiguienteEstadoScript = TEstadoScript.NINGUNO;
                    }
                    else
                    {
                        EjecutaLineaScript();
                    }
                    break;
                }
            case TEstado.ST_FALLADO:
                {
                    FinalizaScript();
                    break;
                }
        }
    }

    /// <summary>
    /// Counts down one per tick. A 3-tick wait goes 3→2, 2→1, 1→0, and the next line is read on the
    /// third Run; a zero wait is read on the first Run since 0→-1 is already ≤ 0.
    /// </summary>
    private void RunScriptEspera()
    {
        if (!m_bEsperarInfinito)
        {
            m_iTiempoEspera--;
            if (m_iTiempoEspera <= 0)
            {
                EjecutaLineaScript();
            }
        }
    }

    /// <summary>
    /// Counts the sequence down one per tick; with repeat set, PonScript reloads the counter from
    /// the sequence length and starts it again, so the script only leaves through interruption or a
    /// new script.
    /// </summary>
    private void RunScriptSecuenciaAnimacion()
    {
        m_iTiempoAnimacion--;
        if (m_iTiempoAnimacion <= 0)
        {
            if (m_bRepetirAnimacion)
            {
                PonScript(TEstadoScript.ENSECUENCIA);
                return;
            }
            EjecutaLineaScript();
        }
    }

    /// <summary>
    /// Stops the behaviour, gives the order for the new state and commits the state only when the
    /// result is 0. It returns 1 when the order cannot start, leaving the previous state in place
    /// for the caller to end the script; NINGUNO and ESPERANDO give no order and just commit.
    /// </summary>
    private int PonScript(TEstadoScript uNuevoEstado)
    {
        int result = 0;
        m_pComporUsuario.Para();
        switch (uNuevoEstado)
        {
            case TEstadoScript.IRAPOSICION:
                TEstadoLogico estadoLogicoMasAdecuadoParaMoverse = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
                if (m_pComporUsuario.VeteAPunto(m_PosDestino.Posicion, m_PosDestino.pSector, m_bCorriendo, estadoLogicoMasAdecuadoParaMoverse) != 0)
                {
                    result = 1;
                }
                break;
            case TEstadoScript.ENGANCHAPOSICION:
                if (m_pPosicionEnganchar.GetEstadoLogico() != 0)
                {
                    TEstadoLogico estadoLogico = m_pPosicionEnganchar.GetEstadoLogico();
                }
                // Movement uses the posture the behaviour considers best; the script's logical
                // state was applied in the earlier CAMBIANDOESTADOLOGICO step.
                TEstadoLogico estadoLogicoMasAdecuadoParaMoverse2 = m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
                if (m_pComporUsuario.VeYEnganchaAPosicion(m_pPosicionEnganchar, m_bCorriendo, estadoLogicoMasAdecuadoParaMoverse2) != 0)
                {
                    result = 1;
                }
                break;
            case TEstadoScript.USANDORUTA:
                m_pComporUsuario.SigueRutaConcreta(m_pRuta);
                break;
            case TEstadoScript.CAMBIANDOESTADOLOGICO:
                m_pComporUsuario.CambiaEstadoLogico(m_EstadoLogico, null);
                break;
            case TEstadoScript.GIRANDO:
                m_pComporUsuario.GiraSobreMundo(m_AnguloObjetivo);
                break;
            case TEstadoScript.ENSECUENCIA:
                // The counter gets the sequence length before the sequence starts, so
                // RunScriptSecuenciaAnimacion times it from its first frame.
                m_iTiempoAnimacion = m_pBicho.Anim_GetLongitudSecuencia(m_uSecuencia);
                m_pComporUsuario.PonSecuencia(m_uSecuencia);
                break;
            case TEstadoScript.SUBIENDOPOSTE:
                // Without a pole no motor order is given, but the state is still committed.
                if (m_pPoste != null)
                {
                    m_pBicho.GetMotor().SubePoste(false);
                }
                break;
            case TEstadoScript.BAJANDOPOSTE:
                if (m_pPoste != null)
                {
                    m_pBicho.GetMotor().BajaPoste();
                }
                break;
            case TEstadoScript.YENDOAPOSTE:
                {
                    // After reaching the approach point, RunScriptGestorMovimiento enters
                    // ENGANCHANDOPOSTE to start the climb.
                    m_uSiguienteEstadoScript = TEstadoScript.ENGANCHANDOPOSTE;
                    if (m_pPoste == null)
                    {
                        break;
                    }
                    TInfoPoste tInfoPoste = (TInfoPoste)m_pPoste.GetInfoEspecial();
                    TDescriptorPosicion tDescriptorPosicion = new TDescriptorPosicion();
                    // The approach point comes from the pole's special info; if it cannot be
                    // computed the order fails and the script ends.
                    if (tInfoPoste.CalculaPuntoParaSubir(m_pPoste, tDescriptorPosicion))
                    {
                        if (m_pComporUsuario.VeteAPunto(tDescriptorPosicion, false, TEstadoLogico.EL_NORMAL) != 0)
                        {
                            result = 1;
                        }
                    }
                    else
                    {
                        result = 1;
                    }
                    break;
                }
            case TEstadoScript.ENGANCHANDOPOSTE:
                if (m_pPoste != null)
                {
                    // The motor climbs the pole found by the earlier hook-pole line.
                    m_pBicho.GetMotor().TrepaPorPoste(m_pPoste, false);
                }
                break;
            case TEstadoScript.NINGUNO:
                break;
            case TEstadoScript.ESPERANDO:
                break;
            default:
                m_uEstadoScript = TEstadoScript.NINGUNO;
                result = 1;
                break;
        }
        if (result == 0)
        {
            m_uEstadoScript = uNuevoEstado;
        }
        return result;
    }

    /// <summary>
    /// Drops the follower reference; BorraVars clears it as well.
    /// </summary>
    private void LiberaVars()
    {
        m_pSigueScript = null;
    }

    /// <summary>
    /// Returns every field to its idle value: no state, no chained state, no sequence
    /// (uint.MaxValue), not a ghost, and available for scripts.
    /// </summary>
    private void BorraVars()
    {
        m_uEstadoScript = TEstadoScript.NINGUNO;
        m_uSiguienteEstadoScript = TEstadoScript.NINGUNO;
        m_iTiempoEspera = 0;
        m_bCorriendo = false;
        m_EstadoLogico = TEstadoLogico.EL_NORMAL;
        m_PosDestino.Posicion = TVector3.Zero;
        m_PosDestino.pSector = null;
        m_pPosicionEnganchar = null;
        m_AnguloObjetivo.SetZero();
        m_EstadoScript.bDisponibleParaScript = true;
        m_uSecuencia = uint.MaxValue;
        m_bRepetirAnimacion = false;
        m_iTiempoAnimacion = 0;
        m_bEsperarInfinito = false;
        m_pRuta = null;
        m_pSigueScript = null;
        m_bAvanzar = false;
        m_bSinOrdenScript = false;
        m_pPoste = null;
        m_bEstabaManejable = false;
        m_bFantasma = false;
        m_uFlagsListas = 0u;
    }

    public TStScript GetEstadoScript()
    {
        return m_EstadoScript;
    }

    /// <summary>
    /// Hands the script to the follower, disables advancing so its first line is executed in place,
    /// and starts that line at once; needs Init and Attach first.
    /// </summary>
    public void SetNuevoScript(TMsgEjecutaScript pInfoScript)
    {
        m_pSigueScript.AsignaScript(pInfoScript, m_EstadoScript);
        m_bAvanzar = false;
        EjecutaLineaScript();
    }

    /// <summary>
    /// Read through GetEstadoScript, since the same object is shared with the follower.
    /// </summary>
    public void SetDisponibleParaScript(bool bDisponible)
    {
        m_EstadoScript.bDisponibleParaScript = bDisponible;
    }

    /// <summary>
    /// The same calls read or write depending on the ISavRW, so this field order is the save format
    /// and must match on load. Enums go through byte or uint, object references go through savPtr,
    /// and the follower is saved last through miSav.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        m_bOk = _pRW.savType(m_bOk);
        m_uEstadoScript = (TEstadoScript)_pRW.savType((byte)m_uEstadoScript);
        m_uSiguienteEstadoScript = (TEstadoScript)_pRW.savType((byte)m_uSiguienteEstadoScript);
        m_iTiempoEspera = _pRW.savType(m_iTiempoEspera);
        m_bCorriendo = _pRW.savType(m_bCorriendo);
        m_EstadoLogico = (TEstadoLogico)_pRW.savType((uint)m_EstadoLogico);
        m_PosDestino.Serialise(_pRW);
        m_pPosicionEnganchar = _pRW.savPtr(m_pPosicionEnganchar);
        m_AnguloObjetivo = _pRW.savType(m_AnguloObjetivo);
        m_EstadoScript.Serialise(_pRW);
        m_uSecuencia = _pRW.savType(m_uSecuencia);
        m_bRepetirAnimacion = _pRW.savType(m_bRepetirAnimacion);
        m_iTiempoAnimacion = _pRW.savType(m_iTiempoAnimacion);
        m_bEsperarInfinito = _pRW.savType(m_bEsperarInfinito);
        m_pRuta = _pRW.savPtr(m_pRuta);
        m_pPoste = _pRW.savPtr(m_pPoste);
        m_bAvanzar = _pRW.savType(m_bAvanzar);
        m_bSinOrdenScript = _pRW.savType(m_bSinOrdenScript);
        m_bEstabaManejable = _pRW.savType(m_bEstabaManejable);
        m_bFantasma = _pRW.savType(m_bFantasma);
        m_uFlagsListas = _pRW.savType(m_uFlagsListas);
        miSav(_pRW);
        return 0;
    }

    private int miSav(ISavRW _pRW)
    {
        // Saves or rebuilds the follower instance in place through the ref argument.
        _pRW.savSerialiseInstance<CSigueScript>(ref m_pSigueScript);
        return 0;
    }
}
