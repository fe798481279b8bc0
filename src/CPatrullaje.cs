/*
 * Drives one creature through a patrol route as a per-tick state machine. CRecPatrulla and the
 * shared cursor m_EstadoRec say which step comes next. Each step becomes a single order to
 * CGestorMovimiento, and Run checks every tick whether that order has finished before moving to
 * the next step. Init builds the route record and leaves the machine paused or failed, after which
 * Attach, LigaGestorMovimiento and SetFlagsYMovilidad must supply the creature, the mover and the
 * path settings. Pausa records where the creature stood so DesPausa can walk it back there before
 * resuming, and Serialise stores this state together with the route cursor.
 */
using UnityEngine;

public class CPatrullaje : ISavRWSerialise
{
    //los margenes
    const float	DIST2_MARGEN_NO_MOVERSE	= 10.0f;
    /// <summary>
    /// Angle gap in degrees under which a V_ENCARARSE step is skipped instead of turning.
    /// </summary>
    const float	GRADOS_MARGEN_NO_GIRAR	= 5.0f;

    //por si falla la construccion
    bool m_bOk;

    /// <summary>
    /// ST_NO_FUNCIONA, ST_PAUSA, ST_STOPPED and ST_EXIT are idle states that Run leaves alone; each
    /// other value has its own Run_ handler. Serialise stores the value as a byte, so values must
    /// stay within 0 to 255.
    /// </summary>
    enum TEstado {
        ST_NO_FUNCIONA = 0,
        ST_PAUSA = 1,
        ST_STOPPED = 2,
        ST_EXIT = 3,
        ST_INICIO = 4,
        ST_YENDO_A_PUNTO = 5,
        ST_ESPERANDO = 6,
        ST_CAMBIANDO_POSTURA = 7,
        ST_ENCARANDO = 8,
        ST_YENDO_A_TRANSFER = 9,
        ST_SUMERGIENDO = 10,
        ST_EMERGIENDO = 11,
        ST_LANZANDO_TRIGGER = 12,
        ST_ENLAZANDO_CON_RUTA = 13,
        ST_POSE_REPETIDA = 14,
        ST_YENDO_A_PUNTO_PARA_DESPAUSAR = 15
    };

    //nuestros propios miembros
    CRecPatrulla m_pRecPatrulla;
    /// <summary>
    /// Current state; GetEstado maps it to the public TEstadoEjecucion.
    /// </summary>
    TEstado m_Estado;

    //variables para el caminanteColectivo
    uint m_uFlagsPathTool;
    /// <summary>
    /// Mobility passed to every ordinary go-to order; an underwater sector overrides it with a
    /// diving mobility.
    /// </summary>
    TTipoMovilidad m_TipoMovilidad;	//la movilidad...

    //la instancia de CBicho asociada
    CBicho m_pBicho;

    //el gestor de movimiento que movera al bicho asociado
    CGestorMovimiento m_pGestorMovimiento;

    //valor comodin para la posesecuencia
    uint m_uNumeroVecesSecuencia;
    /// <summary>
    /// Frame count of the repeated sequence, used as the frame that marks the end of one
    /// repetition.
    /// </summary>
    uint m_uNumFramesSecuencia;
    /// <summary>
    /// Sequence id kept so Run_PoseRepetida can restart the same sequence.
    /// </summary>
    uint m_uSecuenciaRepetida;

    //variables para mantener el estado en la pausa
    CRecPatrulla.TEstadoRec m_EstadoRec = new CRecPatrulla.TEstadoRec();
    /// <summary>
    /// Return point captured by Pausa; a null pSector, set by BorraVars, means there is no point to
    /// return to and DesPausa advances directly.
    /// </summary>
    TDescriptorPosicion m_DescPosParaDespausar = new TDescriptorPosicion();

    //variables para seguir yendo lo mismo en caso de escapar del patrullaje
    float m_LastVel;
    /// <summary>
    /// Together with m_LastVel and m_LastPostura, records how the last go-to was requested, so the
    /// walk back after a pause uses the same speed, gait and posture.
    /// </summary>
    bool m_bLastCorriendo;
    CGestorEstadosLogicos.TEstadoLogico m_LastPostura;

    /// <summary>
    /// Only marks the object as not ready; Init must run before anything else.
    /// </summary>
    public CPatrullaje()
    {
        m_bOk = false;
    }

    /// <summary>
    /// Coarse state for callers, produced by GetEstado from the internal TEstado.
    /// </summary>
    public enum TEstadoEjecucion {
        STE_SIN_HACER_NADA,
        STE_EJECUTANDO,
        STE_CUMPLIDO,
        STE_FALLADO,
        STE_PAUSADO
    };

    /// <summary>
    /// BorraVars clears the creature and mover references as well, so Attach and
    /// LigaGestorMovimiento must be called after Init. Init always returns 0 and sets m_bOk even
    /// when the route record fails; that failure shows only as ST_NO_FUNCIONA. A null pMsb passes a
    /// null key on to CRecPatrulla.Init.
    /// </summary>
    public int Init(CMsb pMsb)
    {
        //ponemos a cero nuestras variables
        BorraVars();

        //creando la recorrida de patrulla
        m_pRecPatrulla = new CRecPatrulla();
        CMsb pMsbRecPatrulla = pMsb != null ? pMsb.FindKey("RECPATRULLA") : null;

        // A result of 1 means the route could not be set up; any other value leaves the patrol
        // paused until DesPausa starts it.
        int iRet = m_pRecPatrulla.Init(pMsbRecPatrulla, m_EstadoRec);
        //que estado hemos de poner
        m_Estado = iRet == 1 ? TEstado.ST_NO_FUNCIONA : TEstado.ST_PAUSA;

        m_bOk = true;
        return 0;
    }
    
    /// <summary>
    /// Acts only while ready, so a second End or an End before Init does nothing.
    /// </summary>
    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    /// <summary>
    /// Called once per tick. Each active handler polls the mover and advances only when its order
    /// has finished. Idle states do nothing, so a paused, failed, stopped or exited patrol stays
    /// put until DesPausa or a route change.
    /// </summary>
    public void Run()
    {
        switch (m_Estado)
        {
            case TEstado.ST_INICIO:
                Run_Inicio();
                break;

            case TEstado.ST_YENDO_A_PUNTO:
                Run_YendoAPunto();
                break;

            case TEstado.ST_ESPERANDO:
                Run_Esperando();
                break;

            case TEstado.ST_CAMBIANDO_POSTURA:
                Run_CambiandoPostura();
                break;

            case TEstado.ST_ENCARANDO:
                Run_Encarando();
                break;

            case TEstado.ST_YENDO_A_TRANSFER:
                Run_YendoATransfer();
                break;

            case TEstado.ST_SUMERGIENDO:
                Run_Sumergiendo();
                break;

            case TEstado.ST_EMERGIENDO:
                Run_Emergiendo();
                break;

            case TEstado.ST_LANZANDO_TRIGGER:
                Run_LanzandoTrigger();
                break;

            case TEstado.ST_ENLAZANDO_CON_RUTA:
                Run_EnlazandoConRuta();
                break;

            case TEstado.ST_POSE_REPETIDA:
                Run_PoseRepetida();
                break;

            case TEstado.ST_YENDO_A_PUNTO_PARA_DESPAUSAR:
                Run_VolviendoAPuntoParaDespausar();
                break;

            case TEstado.ST_NO_FUNCIONA:
            case TEstado.ST_PAUSA:
            case TEstado.ST_STOPPED:
            case TEstado.ST_EXIT:
                break;
        }
    }

    /// <summary>
    /// Needs an attached creature and mover, because both are used without checks.
    /// </summary>
    public void Pausa()
    {
        //puesto para que no empuje bichos en pausa
        m_pBicho.SetApartable(true);

        // Read before m_Estado is overwritten, so pausing during a return keeps the original
        // return point instead of recording a spot partway back.
        bool bYendoADespausar = m_Estado == TEstado.ST_YENDO_A_PUNTO_PARA_DESPAUSAR;
        m_Estado = TEstado.ST_PAUSA;
        //una llamada a la funcion de  CBicho
        m_pBicho.Anim_QuitaSecLibre();
        //una llamada a la funcion de CGestorMovimiento
        m_pGestorMovimiento.Para();

        //si ya estamos yendo a una posicion de reentrada, no la cambiamos
        if (!bYendoADespausar)
            m_DescPosParaDespausar.CopyFrom(m_pBicho.GetDescPos_INSTANCE()); //apuntar la posicion actual para la des-pausa
    }

    /// <summary>
    /// With a recorded point, the current order is stopped and the creature walks back first;
    /// Run_VolviendoAPuntoParaDespausar then resumes the route. Without one, the next step starts
    /// at once.
    /// </summary>
    public void DesPausa()
    {
        //si hay una posicion de despausa volvemos a ella
        if (m_DescPosParaDespausar.pSector != null)
        {
            m_pGestorMovimiento.Para();
            PonEnEstado_VolviendoAPuntoParaDespausar();
        }
        else //si no hay nada... seguimos con lo nuestro como si nada
        {
            SiguienteEscala();
        }
    }

    public void InvertRoute()
    {
        HazInvertRoute();
    }

    /// <summary>
    /// Returns 0 on success. A nonzero result from CRecPatrulla, or a new route that fails
    /// TestEsValida, puts the patrol in ST_NO_FUNCIONA; success leaves m_Estado unchanged.
    /// </summary>
    public int CambiaARutaDeEvento(uint iEvento)
    {
        int iRet = m_pRecPatrulla.CambiaARutaPorEvento(iEvento, m_EstadoRec);
        if (iRet == 0)
            iRet = m_EstadoRec.pRutaActual.TestEsValida() ? 0 : 1;

        if (iRet != 0)
            m_Estado = TEstado.ST_NO_FUNCIONA;

        return iRet;
    }

    /// <summary>
    /// The CRecPatrulla call's result is not checked; only pRuta.TestEsValida decides between 0 and
    /// failure.
    /// </summary>
    public int CambiaARutaExterna(CRuta pRuta)
    {
        m_pRecPatrulla.CambiaARutaExterna(pRuta, m_EstadoRec);

        int iRet = pRuta.TestEsValida() ? 0 : 1;
        if (iRet != 0)
            m_Estado = TEstado.ST_NO_FUNCIONA;

        return iRet;
    }

    public void AbandonaRutaExterna()
    {
        m_pRecPatrulla.AbandonaRutaExterna(m_EstadoRec);
    }

    /// <summary>
    /// Always returns 0; the reference is used unchecked by Pausa, SiguienteEscala and the state
    /// setters.
    /// </summary>
    public int Attach(CBicho pBicho)
    {
        m_pBicho = pBicho;
        return 0;// construimos bien el objecto
    }
    
    public void Detach()
    {
        m_pBicho = null;
    }

    public int LigaGestorMovimiento(CGestorMovimiento pGestorMovimiento)
    {
        m_pGestorMovimiento = pGestorMovimiento;
        return 0;// construimos bien el objecto
    }

    public void DesligaGestorMovimiento()
    {
        m_pGestorMovimiento = null;
    }

    /// <summary>
    /// Both values feed every go-to and transfer order. BorraVars restores defaults, so this must
    /// be called again after Init or after loading.
    /// </summary>
    public void SetFlagsYMovilidad(uint uFlags, TTipoMovilidad Movilidad)
    {
        m_uFlagsPathTool = uFlags;
        m_TipoMovilidad = Movilidad;
    }

    /// <summary>
    /// Used by Init and, when reading, by Serialise. It drops every reference and restores default
    /// path flags, mobility and fallback movement values.
    /// </summary>
    public void BorraVars()
    {
        //otros
        m_pRecPatrulla = null;
        m_pBicho = null;
        m_pGestorMovimiento = null;
        m_Estado = TEstado.ST_NO_FUNCIONA;

        m_uFlagsPathTool = 75u;
        m_TipoMovilidad = TTipoMovilidad.TMOV_ALEMAN;
        // por prudencia (ojo, puede hacer cosas raras
        m_uNumeroVecesSecuencia = 0;

        // Leaves no return point, so a DesPausa right after this advances directly.
        m_DescPosParaDespausar.DP_NULL();

        //valores de entrada para algunos extremos (aunque no se deberían de usar nunca)
        m_LastVel = 4.0f;
        // Fallback values for the walk back after a pause, in case no go-to has stored real ones
        // yet.
        m_bLastCorriendo = false;
        m_LastPostura = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;
    }

    /// <summary>
    /// Drops only the route record; the creature and mover references stay as they are.
    /// </summary>
    public void LiberaVars()
    {
        //otros
        m_pRecPatrulla = null;
    }

    /// <summary>
    /// ST_STOPPED and ST_EXIT both report completion, and every state with a Run_ handler except
    /// ST_INICIO reports running.
    /// </summary>
    public TEstadoEjecucion GetEstado()
    {
        TEstadoEjecucion estReturn;

        switch (m_Estado)
        {
            case TEstado.ST_PAUSA:
                estReturn = TEstadoEjecucion.STE_PAUSADO;
                break;
            case TEstado.ST_NO_FUNCIONA:
                estReturn = TEstadoEjecucion.STE_FALLADO;
                break;

            case TEstado.ST_STOPPED:
            case TEstado.ST_EXIT:
                estReturn = TEstadoEjecucion.STE_CUMPLIDO;
                break;

            case TEstado.ST_YENDO_A_PUNTO:
            case TEstado.ST_ESPERANDO:
            case TEstado.ST_CAMBIANDO_POSTURA:
            case TEstado.ST_ENCARANDO:
            case TEstado.ST_YENDO_A_TRANSFER:
            case TEstado.ST_SUMERGIENDO:
            case TEstado.ST_EMERGIENDO:
            case TEstado.ST_LANZANDO_TRIGGER:
            case TEstado.ST_ENLAZANDO_CON_RUTA:
            case TEstado.ST_POSE_REPETIDA:
            case TEstado.ST_YENDO_A_PUNTO_PARA_DESPAUSAR:
                estReturn = TEstadoEjecucion.STE_EJECUTANDO; break;

            // Reached by ST_INICIO or any value outside the enum, which report failure.
            default:
                estReturn = TEstadoEjecucion.STE_FALLADO;
                break;
        }

        return estReturn;
    }

    /// <summary>
    /// Delegates to the route record, so Init must have run.
    /// </summary>
    public bool TestTieneRutasPropias()
    {
        return m_pRecPatrulla.TestTieneRutas();
    }

    public bool TestEstaEnRutaExterna()
    {
        return m_pRecPatrulla.TestEstaEnRutaExterna();
    }

    /// <summary>
    /// Only ST_STOPPED counts here; ST_EXIT does not.
    /// </summary>
    public bool EstaEnStopped()
    {
        return m_Estado == TEstado.ST_STOPPED;
    }

    //funcion serial
    public int Serialise(ISavRW _pRW)
    {
        // Only BorraVars depends on the read check; the field list below is the same for saving
        // and loading.
        if(_pRW.IsReading())
        //ponemos todos los pointers a null
        BorraVars();

        // m_bOk goes first, and when it is false nothing else is read or written. All later fields
        // must keep the same order and types on both sides.
        m_bOk = _pRW.savType(m_bOk);
        if(m_bOk)
        {
            // asir lo nuestro,
            _pRW.savSerialiseInstance(ref m_pRecPatrulla);
            // Stored as one byte, matching the cast back on load.
            m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
            m_uFlagsPathTool = _pRW.savType(m_uFlagsPathTool);
            m_TipoMovilidad = (TTipoMovilidad)_pRW.savType((byte)m_TipoMovilidad);
            // The mover reference is never serialised, and BorraVars nulls it on load, so
            // LigaGestorMovimiento must be called after reading.
            m_pBicho = _pRW.savPtr(m_pBicho);
            m_EstadoRec.Serialise(_pRW);
            m_uNumeroVecesSecuencia = _pRW.savType(m_uNumeroVecesSecuencia);
            m_uNumFramesSecuencia = _pRW.savType(m_uNumFramesSecuencia);
            m_uSecuenciaRepetida = _pRW.savType(m_uSecuenciaRepetida);
            m_DescPosParaDespausar.Serialise(_pRW);
        m_LastVel = _pRW.savType(m_LastVel);
            m_bLastCorriendo = _pRW.savType(m_bLastCorriendo);
            // Posture is stored as uint while the other enums use a byte; changing either width
            // breaks older saves.
            m_LastPostura = (CGestorEstadosLogicos.TEstadoLogico)_pRW.savType((uint)m_LastPostura);
            // Stores the route cursor a second time through CRecPatrulla.SavEstadoRec, after the
            // direct m_EstadoRec.Serialise above.
            miSav(_pRW);
        }
        return 0;
    }

    ////////////////////////////////////////////////////////////////////////////
    //  Control TOP del estado
    private void HazInvertRoute()
    {
        // Flips the direction of travel in the shared cursor; the next Avanzar walks the route the
        // other way.
        m_pRecPatrulla.HazInvertRoute(m_EstadoRec);
    }

    /// <summary>
    /// Keeps calling Avanzar until a step starts something, ends the route or links to another
    /// route. Steps with nothing to do, such as a V_NULO or a go-to target already reached, and
    /// TA_JUMP results loop again. After each such pass, a return to the starting step in the
    /// starting direction means a full circle with no work. Example: a route of three V_NULO steps
    /// starting at step 1 passes 2, 3 and comes back to 1, and ends in ST_STOPPED.
    /// </summary>
    private void SiguienteEscala()
    {
        //control de los loops infinitos
        bool bParar = false;
        bool bAvanzado = false;
        int iDireccionInicial = m_EstadoRec.EstadoRuta.iDireccion;
        CEscala pEscalaInicial = m_pRecPatrulla.GetEscala(m_EstadoRec);

        // Clears any free animation sequence so a repeated pose does not carry over into the next
        // step.
        m_pBicho.Anim_QuitaSecLibre();

        while (!bParar && !bAvanzado)
        {
            switch (m_pRecPatrulla.Avanzar(m_EstadoRec))
            {
                case CRuta.TAccionAlAvanzar.TA_RUTA_FINAL:
                    // The route ended, so the patrol links to the route named by its
                    // final-iterations string and waits one tick in ST_ENLAZANDO_CON_RUTA.
                    PonEnEstado_EnlazandoConRuta(m_pRecPatrulla.GetRutaActual(m_EstadoRec).GetRutaFinalIteracionesString());
                    bAvanzado = true;
                    break;

                case CRuta.TAccionAlAvanzar.TA_SEGUIR:
                    // This break leaves only the switch; with bAvanzado still false, the loop
                    // tries the next step.
                    if(!EjecutaAccion(m_pRecPatrulla.GetEscala(m_EstadoRec).m_pAccion))
                        break; // no nos ha movido llamamos a si mismo tal cual
                    bAvanzado = true;
                    break;

                case CRuta.TAccionAlAvanzar.TA_EXIT:
                    m_Estado = TEstado.ST_EXIT;
                    bAvanzado = true;
                    break;

                case CRuta.TAccionAlAvanzar.TA_STOPPED:
                    m_Estado = TEstado.ST_STOPPED;
                    bAvanzado = true;
                    break;

                // Counts as not advanced, so the full-circle check below still applies.
                case CRuta.TAccionAlAvanzar.TA_JUMP:
                    //no hay que hacer nada
                    break;

                // Any other result ends the loop without changing m_Estado.
                default:
                    bAvanzado = true;
                    break;
            }

            //control de los fallos
            if (!bAvanzado)
            {
                // Both the direction and the step must match the start, so a route that turns
                // around at its end can pass the starting step once in the other direction without
                // being stopped.
                if (iDireccionInicial == m_EstadoRec.EstadoRuta.iDireccion && m_pRecPatrulla.GetEscala(m_EstadoRec) == pEscalaInicial)
                    bParar = true;
            }
        }

        if (bParar)
            m_Estado = TEstado.ST_STOPPED; //para evitar bicharracos parados

    }

    /// <summary>
    /// Re-runs the step the cursor already points at, used after walking back from a pause. With no
    /// step, no action or nothing to do, it advances instead; the short-circuit || keeps the null
    /// checks ahead of the calls.
    /// </summary>
    private void EjecutaEscalaActual()
    {
        if(m_pRecPatrulla.GetEscala(m_EstadoRec) == null || m_pRecPatrulla.GetEscala(m_EstadoRec).m_pAccion == null ||
            EjecutaAccion(m_pRecPatrulla.GetEscala(m_EstadoRec).m_pAccion) == false)
            SiguienteEscala();
    }

    /// <summary>
    /// Returns false only when the step needs no waiting, which tells SiguienteEscala to keep
    /// advancing. Each verb casts the action to its matching subclass, so Verbo and the object type
    /// must agree or the cast throws.
    /// </summary>
    private bool EjecutaAccion(CEscala.TAccion pAccion)
    {
        //el retorno
        bool bEnMovimiento = true; // por defecto nos ponemos en movimiento

        switch (pAccion.Verbo)
        {
            case CEscala.TVerbo.V_NULO:
                bEnMovimiento = false;
                break;

            case CEscala.TVerbo.V_ESPERAR:
                PonEnEstado_Esperando(((CEscala.TAcc_Esperar)pAccion).iTiempo);
                break;

            case CEscala.TVerbo.V_IR_A_PUNTO:
                {
                    CEscala.TAcc_IrAPunto pParams = (CEscala.TAcc_IrAPunto)pAccion;
                    //si ya está en posición, no mover
                    if (pParams.DescPos.pSector == m_pBicho.GetSector() && GlobalMembers.Dist2Vector(pParams.DescPos.Posicion, m_pBicho.GetPos()) < DIST2_MARGEN_NO_MOVERSE)
                        bEnMovimiento = false;
                    else
                        PonEnEstado_YendoAPunto(pParams.DescPos, pParams.fVel, pParams.Modo);
                    break;
                }

            case CEscala.TVerbo.V_ENCARARSE:
                {
                    TAngulo Angulo = ((CEscala.TAcc_Encararse)pAccion).Angulo;
                    //si ya estoy apuntando hacia ahí...no hacerlo
                    if (Angulo.GetDistancia(m_pBicho.GetAngulo()).GetGrados() < GRADOS_MARGEN_NO_GIRAR)
                        bEnMovimiento = false;
                    else
                        PonEnEstado_Encarando(((CEscala.TAcc_Encararse)pAccion).Angulo);
                    break;
                }

            case CEscala.TVerbo.V_TIRARSE_AL_SUELO:
                // Lying down maps to the crouched logical posture, the same one used for crawling
                // moves.
                PonEnEstado_CambiandoPostura(CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO);
                break;

            case CEscala.TVerbo.V_LEVANTARSE:
                PonEnEstado_CambiandoPostura(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL);
                break;

            case CEscala.TVerbo.V_ARRODILLARSE:
                PonEnEstado_CambiandoPostura(CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO);
                break;

            case CEscala.TVerbo.V_IR_A_TRANSFER:
                {
                    // Mode is converted to running and posture the same way as for go-to steps.
                    CEscala.TAcc_IrATransfer pParams = (CEscala.TAcc_IrATransfer)pAccion;
                    PonEnEstado_YendoATransfer(pParams.pTransfer, pParams.fVel, pParams.Modo);
                    break;
                }

            case CEscala.TVerbo.V_SUMERGIR:
                PonEnEstado_Sumergiendo();
                break;

            case CEscala.TVerbo.V_EMERGER:
                PonEnEstado_Emergiendo();
                break;

            case CEscala.TVerbo.V_LANZAR_TRIGGER:
                PonEnEstado_LanzandoTrigger(((CEscala.TAcc_LanzarTrigger)pAccion).uTrigger);
                break;

            case CEscala.TVerbo.V_ENLAZAR_CON_RUTA:
                PonEnEstado_EnlazandoConRuta(((CEscala.TAcc_EnlazarConRuta)pAccion).sRuta);
                break;

            case CEscala.TVerbo.V_POSE_REPETIDA:
                PonEnEstado_RepitiendoPose(((CEscala.TAcc_PoseRepetida)pAccion).uSecuencia, ((CEscala.TAcc_PoseRepetida)pAccion).uNumeroDeVeces);
                break;
        }

        return bEnMovimiento;
    }

    /// <summary>
    /// Called at the end of Serialise, after all direct fields.
    /// </summary>
    private int miSav(ISavRW _pRW)
    {
        m_pRecPatrulla.SavEstadoRec(_pRW, m_EstadoRec);
        return 0;
    }
    ////////////////////////////////////////////////////////////////////////////
    /////////////////////////////////////////////////////////////////////////////
    //  Cambios de estado / de comportamiento
    private void PonEnEstado_YendoAPunto(TDescriptorPosicion DescPos, float fVel, CEscala.TModoIrAPunto Modo)
    {
        // Modo maps to running only for MIAP_CORRIENDO, and to the crouched posture only for
        // MIAP_ARRASTRANDO.
        bool bCorriendo = Modo2Corriendo(Modo);
        CGestorEstadosLogicos.TEstadoLogico StLog = Modo2Postura(Modo);

        TTipoMovilidad TMov = GetTipoMovilidad();
        uint uFlagsPTool = GetFlagsPathTool();

        //metiendo la velocidad en horizontal en los datos, para la recuperación...
        m_LastVel = fVel;
        // Stored before the order is given, so a pause during this move returns with the same
        // speed, gait and posture.
        m_bLastCorriendo = bCorriendo;
        m_LastPostura = StLog;

        TSector pSectorActual = m_pBicho.GetSector();

        // The branch order decides which mover call wins. In aquatic terrain with a dry target
        // sector, VeAPuntoDeTierra is used even if the current sector is also walkable. In
        // walkable terrain with a deep-water target, VeAPuntoDeAgua is used. In an underwater
        // sector, the diving mobility plus an extra path flag replace the configured ones.
        // Everything else uses the plain VeAPunto.
        if(pSectorActual.EsTerrenoAcuatico() && DescPos.pSector != null && DescPos.pSector.EsTerrenoSeco())
        m_pGestorMovimiento.VeAPuntoDeTierra(DescPos, fVel, bCorriendo, StLog, true, TMov, uFlagsPTool);
        else if(pSectorActual.EsTerrenoCaminable() && DescPos.pSector != null && DescPos.pSector.EsTerrenoAguaProfunda())
        m_pGestorMovimiento.VeAPuntoDeAgua(DescPos, fVel, bCorriendo, StLog, true, TMov, uFlagsPTool);
        else if(pSectorActual.EsTerrenoSubmarino())
        m_pGestorMovimiento.VeAPunto(DescPos, fVel, bCorriendo, StLog, true, TTipoMovilidad.TMOV_ALEMAN_BUCEANDO, uFlagsPTool | 8192u);
        else
        m_pGestorMovimiento.VeAPunto(DescPos, fVel, bCorriendo, StLog, true, TMov, uFlagsPTool);

        m_Estado = TEstado.ST_YENDO_A_PUNTO;
    }

    /// <summary>
    /// iTiempoEspera is cast to uint, so the step's time must not be negative.
    /// </summary>
    private void PonEnEstado_Esperando(int iTiempoEspera)
    {
        m_pGestorMovimiento.Espera((uint)iTiempoEspera);
        // Pausa sets this back to true; waiting and repeated poses set it to false.
        m_pBicho.SetApartable(false); //puesto para que no empuje bichos en espera
        m_Estado = TEstado.ST_ESPERANDO;
    }

    private void PonEnEstado_CambiandoPostura(CGestorEstadosLogicos.TEstadoLogico StLog)
    {
        m_pGestorMovimiento.CambiaPostura(StLog);
        m_Estado = TEstado.ST_CAMBIANDO_POSTURA;
    }

    private void PonEnEstado_Encarando(TAngulo Angulo)
    {
        // Message 100 is paired with message 101, which Run_Encarando sends once the turn has
        // finished.
        m_pBicho.RecibeMensaje(100, null); // no tocar a este personaje
        m_pGestorMovimiento.GiraSobreMundo(Angulo, TipoGiro.TIPO_GIRO_LENTO);
        m_Estado = TEstado.ST_ENCARANDO;
    }

    private void PonEnEstado_YendoATransfer(CBicho pTransfer, float fVel, CEscala.TModoIrAPunto Modo)
    {
        //metiendo la velocidad en horizontal en los datos, para la recuperación...
        m_LastVel = fVel;
        // Same recovery values as for a go-to, so a pause on the way to a transfer returns the
        // same way.
        m_bLastCorriendo = Modo2Corriendo(Modo);
        m_LastPostura = Modo2Postura(Modo);

        m_pGestorMovimiento.PasaPorTransfer(pTransfer, fVel, Modo2Corriendo(Modo), Modo2Postura(Modo), true, GetTipoMovilidad(), GetFlagsPathTool());
        m_Estado = TEstado.ST_YENDO_A_TRANSFER;
    }

    private void PonEnEstado_Sumergiendo()
    {
        m_pGestorMovimiento.Sumerge();
        m_Estado = TEstado.ST_SUMERGIENDO;
    }

    private void PonEnEstado_Emergiendo()
    {
        m_pGestorMovimiento.Emerge();
        m_Estado = TEstado.ST_EMERGIENDO;
    }

    /// <summary>
    /// The event is raised at once, and the zero-length wait only makes Run_LanzandoTrigger advance
    /// on a later tick.
    /// </summary>
    private void PonEnEstado_LanzandoTrigger(uint uFLI)
    {
        Globals.g_pMundo.GetIntendencia().LanzarEvento(uFLI);
        //esperar un "ciclo" de la engine
        m_pGestorMovimiento.Espera(0);
        m_Estado = TEstado.ST_LANZANDO_TRIGGER;
    }

    /// <summary>
    /// The cursor moves to the named route immediately; the zero-length wait delays the next
    /// SiguienteEscala, which then reads from the new route.
    /// </summary>
    private void PonEnEstado_EnlazandoConRuta(string pszRuta)
    {
        m_pRecPatrulla.CambiaALaRuta(pszRuta, m_EstadoRec);
        //esperar un ciclo de la engine
        m_pGestorMovimiento.Espera(0);
        m_Estado = TEstado.ST_ENLAZANDO_CON_RUTA;
    }

    /// <summary>
    /// Stores the sequence, the repeat count and its frame length, then starts the sequence as a
    /// free animation and waits in ST_POSE_REPETIDA.
    /// </summary>
    private void PonEnEstado_RepitiendoPose(uint uSecuencia, uint uNumeroDeVeces)
    {
        m_uSecuenciaRepetida = uSecuencia;
        m_uNumeroVecesSecuencia = uNumeroDeVeces;

        m_uNumFramesSecuencia = (uint)m_pBicho.Anim_GetLongitudSecuencia(m_uSecuenciaRepetida);
        m_pBicho.Anim_SetSecLibre(m_uSecuenciaRepetida);
        m_pBicho.SetApartable(false);//para que no empuje bichos en esta animacion
        m_Estado = TEstado.ST_POSE_REPETIDA;
    }

    /// <summary>
    /// Uses the recovery speed, gait and posture stored by the last go-to or transfer. Unlike
    /// PonEnEstado_YendoAPunto there is no underwater branch, so a submarine sector gets the plain
    /// VeAPunto with the configured mobility and flags.
    /// </summary>
    private void PonEnEstado_VolviendoAPuntoParaDespausar()
    {
        //datos para la vuelta a la ruta **EL SITIO**
        TDescriptorPosicion DescPos = new TDescriptorPosicion(m_DescPosParaDespausar);
        TTipoMovilidad TMov = GetTipoMovilidad();
        uint uFlagsPTool = GetFlagsPathTool();

        /////
        TSector pSectorActual = m_pBicho.GetSector();
        if (pSectorActual.EsTerrenoAcuatico() && DescPos.pSector != null && DescPos.pSector.EsTerrenoSeco())
            m_pGestorMovimiento.VeAPuntoDeTierra(DescPos, m_LastVel, m_bLastCorriendo, m_LastPostura, true, TMov, uFlagsPTool);
        else if (pSectorActual.EsTerrenoCaminable() && DescPos.pSector != null && DescPos.pSector.EsTerrenoAguaProfunda())
            m_pGestorMovimiento.VeAPuntoDeAgua(DescPos, m_LastVel, m_bLastCorriendo, m_LastPostura, true, TMov, uFlagsPTool);
        else
            m_pGestorMovimiento.VeAPunto(DescPos, m_LastVel, m_bLastCorriendo, m_LastPostura, true, TMov, uFlagsPTool);
        m_Estado = TEstado.ST_YENDO_A_PUNTO_PARA_DESPAUSAR;
    }


    ///////////////////////////////////////////////////////////////////////////
    ///  CICLO DE VIDA DEL ESTADO ACTUAL
    private void Run_Inicio()
    {
        // Starting behaves like unpausing: walk to a recorded point if one exists, otherwise take
        // the next step.
        DesPausa();
    }

    /// <summary>
    /// If the mover failed, the route is inverted first, so the following step is taken heading
    /// back along the route.
    /// </summary>
    private void Run_YendoAPunto()
    {
        if(MovimientoTerminado())
        {
            // nos hemos quedado por el camino, vamos escapar hacía atrás
            if (MovimientoFallado())
                HazInvertRoute();

            SiguienteEscala();
        }
    }

    private void Run_Esperando()
    {
        if (MovimientoTerminado())
            SiguienteEscala();
    }

    private void Run_CambiandoPostura()
    {
        if (MovimientoTerminado())
            SiguienteEscala();
    }

    private void Run_Encarando()
    {
        if (MovimientoTerminado())
        {
            m_pBicho.RecibeMensaje(101, null);
            SiguienteEscala();
        }
    }

    /// <summary>
    /// Same rule as Run_YendoAPunto: a failed transfer inverts the route before advancing.
    /// </summary>
    private void Run_YendoATransfer()
    {
        if (MovimientoTerminado())
        {
            if (MovimientoFallado())
                HazInvertRoute();

            SiguienteEscala();
        }
    }

    private void Run_Sumergiendo()
    {
        if (MovimientoTerminado())
            SiguienteEscala();
    }

    private void Run_Emergiendo()
    {
        if (MovimientoTerminado())
            SiguienteEscala();
    }

    /// <summary>
    /// The mover was given a zero-length wait, so this usually advances on the next tick.
    /// </summary>
    private void Run_LanzandoTrigger()
    {
        if (MovimientoTerminado())
            SiguienteEscala();
    }

    private void Run_EnlazandoConRuta()
    {
        //el enlace es automatico, el gestor solo espera un ciclo de engine
        if (MovimientoTerminado())
            SiguienteEscala();
    }

    /// <summary>
    /// One repetition is counted when the sequence reaches the frame equal to its length, or at
    /// once for one-frame sequences. Example: with a count of 3, the count drops to 2 and 1 with a
    /// restart each time, and at 0 the free sequence is cleared and the next step begins, so the
    /// pose plays three times.
    /// </summary>
    private void Run_PoseRepetida()
    {
        //si es ultimo frame (o frame 0), o acaba de empezar, lo decrementamos/mantenemos... en caso de que queden
        if (m_pBicho.Anim_EstaSecEnFrame(m_uSecuenciaRepetida, m_uNumFramesSecuencia) || m_uNumFramesSecuencia == 1)
        {
            m_uNumeroVecesSecuencia--;
            if (m_uNumeroVecesSecuencia != 0)
            {
                //volvemos a poner la secuencia
                m_pBicho.Anim_SetSecLibre(m_uSecuenciaRepetida);
                m_uNumFramesSecuencia = (uint)m_pBicho.Anim_GetLongitudSecuencia(m_uSecuenciaRepetida);
            }
            else
            {
                //ya la hemos repetido bastante, de vuelta al flujo de la historia
                //NOTA: que cuidado con passarse de granja, que es mu fácil pasarse de granja
                m_pBicho.Anim_QuitaSecLibre();
                SiguienteEscala();
            }
        }
    }

    /// <summary>
    /// A failed return moves on to the next step so the creature does not keep retrying an
    /// unreachable point. A successful one re-runs the step that was interrupted.
    /// </summary>
    private void Run_VolviendoAPuntoParaDespausar()
    {
        if (MovimientoTerminado())
        {
            //para que no se empeñe en no moverse...
            if(MovimientoFallado())
                SiguienteEscala();
            else
                EjecutaEscalaActual();
        }
    }

  
    ////////////////////////////////////////////////////////////////////////////
    /////////////////////////////////////////////////////////////////////////////
    //  Control del gestor de movimiento
    private bool MovimientoEjecutando()
    {
        // Only STE_EJECUTANDO counts as running; finished, failed and any other mover state all
        // count as terminated.
        bool bRet;

        switch (m_pGestorMovimiento.GetEstado())
        {
            case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:
                bRet = true;
                break;
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                bRet = false;
                break;
            default:
                bRet = false;
                break;
        }

        return bRet;
    }

    private bool MovimientoTerminado()
    {
        return !MovimientoEjecutando();
    }

    /// <summary>
    /// True only for success, unlike MovimientoTerminado, which is also true after a failure.
    /// </summary>
    private bool MovimientoCumplido()
    {
        return m_pGestorMovimiento.GetEstado() == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO;
    }

    private bool MovimientoFallado()
    {
        return m_pGestorMovimiento.GetEstado() == CGestorMovimiento.TEstadoEjec.STE_FALLADO;
    }

    private TTipoMovilidad GetTipoMovilidad()
    {
        return m_TipoMovilidad;
    }

    uint GetFlagsPathTool()
    {
        return m_uFlagsPathTool;
    }

    /// <summary>
    /// Only MIAP_CORRIENDO gives true; walking, crawling and unknown modes give false.
    /// </summary>
    private static bool Modo2Corriendo(CEscala.TModoIrAPunto Modo)
    {
        bool bRet;

        switch(Modo)
        {
            case CEscala.TModoIrAPunto.MIAP_CORRIENDO:
                bRet = true;
                break;

            case CEscala.TModoIrAPunto.MIAP_ANDANDO:
            case CEscala.TModoIrAPunto.MIAP_ARRASTRANDO:
            default:
                bRet = false;
                break;
        }

        return bRet;
    }

    /// <summary>
    /// Crawling maps to the crouched posture; every other mode, including unknown ones, gives the
    /// normal posture.
    /// </summary>
    private static CGestorEstadosLogicos.TEstadoLogico Modo2Postura(CEscala.TModoIrAPunto Modo)
    {
        CGestorEstadosLogicos.TEstadoLogico eRet;

        switch (Modo)
        {
            case CEscala.TModoIrAPunto.MIAP_ARRASTRANDO:
                eRet = CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO;
                break;

            case CEscala.TModoIrAPunto.MIAP_ANDANDO:
            case CEscala.TModoIrAPunto.MIAP_CORRIENDO:
            default:
                eRet = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;
                break;
        }

        return eRet;
    }

}
