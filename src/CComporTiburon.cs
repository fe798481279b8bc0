/*
 * Drives a shark creature as a state machine ticked by Run: each call first advances the path
 * tool, then runs the current state's handler, then updates the underwater display copy and the
 * chewing countdown. The shark follows a named route, picks the highest-priority creature its view
 * reports, circles it, charges when that priority is high enough, bites on collision and coasts
 * before circling again. All movement goes through GoTo, which restarts the path tool towards one
 * point; most states wait for the tool to stop executing before issuing the next point. Any impact
 * message kills it, and dying runs a timed animation before the final dead state.
 */
using UnityEngine;

public class CComporTiburon : CCompor
{
    /// <summary>
    /// Serialise stores each state as a byte cast, so the numeric order of these values must stay
    /// as saved games expect.
    /// </summary>
    private enum TEstado
    {
        /// <summary>
        /// Initial state after BorraVars; its handler only enters the route, and unknown values
        /// fall back to the same handler.
        /// </summary>
        ST_NULO,
        ST_ENRUTA,         // el tiburón sigue una ruta, comprobando cada poco si hay seres a la vista.
        ST_ACOSO,          // el tiburon se acerca al ser seleccionado.
        ST_ATAQUE,         // el tiburon mordisquea al ser, si es posible.
        ST_ATAQUEINERCIA,  // el tiburón sigue un poco por la inercia al morder.
        /// <summary>
        /// Entered only from an impact message; it counts down the death animation and then moves
        /// to ST_MUERTO, whose handler does nothing.
        /// </summary>
        ST_MURIENDO,
        ST_MUERTO,
    };

    /// <summary>
    /// The component stays not ok until Init succeeds; Attach needs the path tool that Init
    /// creates.
    /// </summary>
    public CComporTiburon() : base()
    {
        m_bOk = false;
        BorraVars();
    }

    /// <summary>
    /// Reads the route name under key RUTA, creates a CUsoPuntoManejo and a path tool from
    /// PathManager. Each step runs only if the previous one returned 0, the first non-zero code is
    /// returned, and m_bOk is true only when every step succeeded.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        int iRes = 0;
        // End first, so a second Init releases the path tool of the previous one.
        End();

        iRes = base.Init(pMsb);

        // BorraVars must come before the path tool is created, since it sets m_pPathTool to null.
        BorraVars();

        if (iRes == 0)
        {
            m_aszNombreRuta = pMsb.FindKeyedStr("RUTA", "");
        }

        if (iRes == 0)
        {
            m_pUsoPuntoManejo = new CUsoPuntoManejo();
            iRes = (m_pUsoPuntoManejo != null) ? 0 : 1;
        }

        if (iRes == 0)
        // obtenemos un tool de tipo pathfollower, que sabrá ir al lugar que le dé la gana
        {
            iRes = PathManager.PM_CreatePathTool(ref m_pPathTool);
        }

        if (iRes == 0)
        {
            iRes = m_pPathTool.Init();
        }
        m_bOk = (iRes == 0);

        return iRes;
    }

    /// <summary>
    /// Only an initialised component frees its path tool and calls base.End; m_pUsoPuntoManejo is
    /// dropped in either case.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
            m_bOk = false;
        }

        m_pUsoPuntoManejo = null;
    }

    /// <summary>
    /// Attaches the path tool to the same bicho, then configures vision, the random generator, the
    /// shark's own flags and its swim animation.
    /// </summary>
    public override int Attach(CBicho _pb)
    {
        int iRes = 0;

        iRes = base.Attach(_pb);

        if (iRes == 0)
        {
            iRes = m_pPathTool.Attach(_pb);
        }

        // These flags choose which kinds of creature the view reports to CompruebaVista;
        // GetPrioridad then ranks them. Range is RADIO_VISTA, and crouched creatures are seen at
        // any distance.
        CBitArray cVisibles = m_pBicho.GetVista().GetFlagsAQuienVeo();
        cVisibles.Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO);
        cVisibles.Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO_CHUSMA);
        cVisibles.Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ESPIA);
        cVisibles.Set((int)CBicho.TFlagsVisibilidad.FL_VIS_SOLDADO);

        m_pBicho.GetVista().SetSubtipoTriangular(2u);
        m_pBicho.GetVista().SetRangoMaximo(RADIO_VISTA);
        m_pBicho.GetVista().SetVeAgachadosEnTodoRango(true);

        // Seeded from the bicho's token, so each shark draws its own sequence for the circling
        // radius.
        m_RandomGenerator.Init(m_pBicho.GetToken());

        // Marks the shark as visible as a shark and as a shooting target for the cursor;
        // OnMsg_Impacto clears both on death.
        m_pBicho.GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_TIBURON);
        m_pBicho.GetFlagsCursor().Set(CBicho.TFlagsCursor.FL_CUR_DISPARABLE);

        m_pBicho.GetDummy().Anim_SetSecLibre((uint)Sequence.SEC_NADAR, -1.0f);

        return iRes;
    }

    /// <summary>
    /// Links the dummy's animator to its Unity display object; ActivaDummy calls this each time the
    /// dummy switches on.
    /// </summary>
    void AttachDummy()
    {
        CAnimador pAnim = m_pBicho.GetDummy().m_pAnimador;
        CControladorAnimacion3d pAnimCtrl = pAnim.GetCtrlAnim().GetControladorAnimacion3d();

        GameToUnity.SetGameVisualDinamico(pAnimCtrl.GetDisplayObject(true), pAnim.GetCtrlAnim().GetControladorAnimacion3d(), pAnim.m_pVisualDinamico, m_pBicho.GetToken());

        pAnimCtrl.m_abiPrefab.m_visualDinamico.SetEscenario(0u);

    }
    public override void Detach()
    {
        DesactivaDummy();

        m_pPathTool.Detach();

        base.Detach();
    }

    /// <summary>
    /// The path tool runs before the state machine, so state handlers see its status after this
    /// tick's movement step.
    /// </summary>
    public override void Run()
    {
        RunGoTo();
        RunEstado();
        RunActualizacion();
    }

    /// <summary>
    /// Impacts kill the shark; dynamic collisions only matter when they come from the current
    /// victim.
    /// </summary>
    public override void RecibeMensaje(int iMsg, object uParam)
    {
        TMensaje iMensaje = (TMensaje)iMsg;

        switch (iMensaje)
        {
            case TMensaje.MSG_ERES_IMPACTADO:
                OnMsg_Impacto((TMsgImpacto)(uParam));
                break;
            case TMensaje.MSG_COLISION_DINAMICA:
                OnMsg_ColisionDinamica((CBicho)(uParam));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Resets every field to its empty value without freeing anything; m_pPathTool is dropped, not
    /// destroyed.
    /// </summary>
    public void BorraVars()
    {
        m_aszNombreRuta = "";

        m_uEstado = TEstado.ST_NULO;
        m_uEstadoAnterior = TEstado.ST_NULO;
        m_bCambioDeEstado = false;

        m_bDummyActivo = false;

        m_pPathTool = null;
        m_pRuta = null;

        m_uTiempoRestanteDeAcoso = 0;
        m_pBichoVictima = null;

        m_pUsoPuntoManejo = null;

        m_uTiempoMasticando = 0;

        m_vecInerciaParaDerrape = TVector3.Zero;
        m_AngGiroActual.SetZero();

        m_uPrioridadActual = 0;
        m_bVictimaMordida = false;

        m_iTimerSecuencia = 0;
    }

    /// <summary>
    /// Hands the path tool back to PathManager through the ref field.
    /// </summary>
    public void LiberaVars()
    {
        PathManager.PM_DestroyPathTool(ref m_pPathTool);
    }

    /// <summary>
    /// Saves or loads the path tool instance; Serialise calls this after all other shark fields.
    /// </summary>
    public int MiSav(ISavRW _pRW)
    {
        _pRW.savSerialiseInstance(ref m_pPathTool);
        return 0;
    }

    /// <summary>
    /// Reading and writing share this one field order, so a new field must be placed identically
    /// for both. On read, BorraVars clears state before the saved values replace it, and only an ok
    /// component stores its shark fields.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);
            m_uEstadoAnterior = (TEstado)_pRW.savType((byte)m_uEstadoAnterior);

            m_uPrioridadActual = _pRW.savType(m_uPrioridadActual);
            m_uTiempoRestanteDeAcoso = _pRW.savType(m_uTiempoRestanteDeAcoso);
            m_uTiempoMasticando = _pRW.savType(m_uTiempoMasticando);

            m_vecInerciaParaDerrape = _pRW.savType(m_vecInerciaParaDerrape);
            m_AngGiroActual = _pRW.savType(m_AngGiroActual);

            m_bCambioDeEstado = _pRW.savType(m_bCambioDeEstado);
            m_bDummyActivo = _pRW.savType(m_bDummyActivo);
            m_bVictimaMordida = _pRW.savType(m_bVictimaMordida);

            m_aszNombreRuta = _pRW.savStandardSerialise(m_aszNombreRuta);

            m_RandomGenerator.Serialise(_pRW);

            // Route and victim go through savPtr as references; m_EstadoRuta keeps the position
            // within the route.
            m_pRuta = _pRW.savPtr(m_pRuta);
            m_EstadoRuta.Serialise(_pRW);

            m_pBichoVictima = _pRW.savPtr(m_pBichoVictima);

            m_iTimerSecuencia = _pRW.savType(m_iTimerSecuencia);

            MiSav(_pRW);
            _pRW.savSerialiseInstance(ref m_pUsoPuntoManejo);
        }

        return 0;
    }

    private void RunActualizacion()
    {
        RunDummy();
        RunMasticado();
    }

    private void RunEstado()
    {
        switch (m_uEstado)
        {
            case TEstado.ST_NULO:
                RunNulo();
                break;
            case TEstado.ST_ENRUTA:
                RunEnRuta();
                break;
            case TEstado.ST_ACOSO:
                RunAcoso();
                break;
            case TEstado.ST_ATAQUE:
                RunAtaque();
                break;
            case TEstado.ST_ATAQUEINERCIA:
                RunInercia();
                break;
            case TEstado.ST_MURIENDO:
                RunMuriendo();
                break;
            case TEstado.ST_MUERTO:
                RunMuerto();
                break;
            default:
                RunNulo();
                break;
        }

        // m_bCambioDeEstado stays true from a SetNuevoEstado call until the end of the next
        // RunEstado.
        if (m_bCambioDeEstado)
        {
            m_bCambioDeEstado = false;
        }

        // CompruebaVista also clears m_pBichoVictima when the victim is not in view;
        // GetPrioridad(null) is 0, so any seen creature with priority above 0 then replaces it.
        // m_uPrioridadActual is taken afterwards, so the next tick's checks use this tick's
        // choice.
        CBicho pBicho = CompruebaVista();

        if (GetPrioridad(pBicho) > GetPrioridad(m_pBichoVictima))
        {
            m_pBichoVictima = pBicho;
        }
        m_uPrioridadActual = (uint)GetPrioridad(m_pBichoVictima);
    }

    private void RunNulo()
    {
        EntraEnRuta();
    }

    /// <summary>
    /// With a victim, leaves for ACOSO at once. Otherwise the next stop is requested only once the
    /// path tool has stopped executing; the stop's action is read before Avanzar moves the route
    /// state on, and any result other than TA_SEGUIR drops the route, leaving the shark idle in
    /// ENRUTA until a victim appears.
    /// </summary>
    private void RunEnRuta()
    {
        if (m_pBichoVictima != null)
        {
            EntraEnAcoso();
        }
        else
        {
            if (m_pRuta != null && m_pPathTool.GetEstado() != TPathFollowerEstado.PFOL_EJECUTANDO)
            {
                CEscala pEscala = m_pRuta.GetEscala(m_EstadoRuta);
                switch (m_pRuta.Avanzar(m_EstadoRuta))
                {
                    case CRuta.TAccionAlAvanzar.TA_SEGUIR:
                        EjecutaAccionDeTrayectoria(pEscala.m_pAccion);
                        break;
                    case CRuta.TAccionAlAvanzar.TA_EXIT:
                    case CRuta.TAccionAlAvanzar.TA_STOPPED:
                        m_pRuta = null;
                        break;
                    default:
                        m_pRuta = null;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Checks run in order: attack, give up, then circle. A new circle point is issued only when
    /// the previous GoTo has finished, at radius ACOSORADIO_LONGITUD plus
    /// GetRandomFloat(ACOSORADIO_VARIACION).
    /// </summary>
    private void RunAcoso()
    {
        if (DeboAtacar())
        {
            EntraEnAtaque();
        }
        else if (!DeboAcosar())
        {
            EntraEnRuta();
        }
        else if (m_pPathTool.GetEstado() != TPathFollowerEstado.PFOL_EJECUTANDO)
        {
            StepGiroEnTornoA(m_pBichoVictima.GetpDescPos(), ACOSORADIO_LONGITUD + GetRandomFloat(ACOSORADIO_VARIACION), VELOCIDAD_GOACOSO);
        }
        // Decrements on every call, including the tick that leaves ACOSO, so a 0 wraps to the uint
        // maximum; EntraEnAcoso and EntraEnAtaque both reset the counter before DeboAcosar reads
        // it again.
        m_uTiempoRestanteDeAcoso--;
    }

    /// <summary>
    /// Steers at the victim each tick until OnMsg_ColisionDinamica reports contact; then sends it a
    /// MORDISCO_TIBURON impact, starts chewing and coasts in ATAQUEINERCIA. A victim priority of 1
    /// or below, such as a corpse without initiative, sends it back to circling; losing the victim
    /// returns it to the route.
    /// </summary>
    private void RunAtaque()
    {
        if (m_pBichoVictima != null)
        {
            if (DeboDejarDeAtacar())
            {
                EntraEnAcoso();
            }
            else
            {
                if (m_bVictimaMordida)
                {
                    TMsgImpacto pMsgImp = new TMsgImpacto();
                    CImpacto pImpacto = new CImpacto();

                    pImpacto.Set(CImpacto.TTipoImpacto.MORDISCO_TIBURON);

                    pMsgImp.pImpacto = pImpacto;
                    pMsgImp.pBicho = m_pBicho;
                    pMsgImp.DescPosOrigen.Posicion = m_pBicho.GetPos();
                    pMsgImp.DescPosOrigen.pSector = m_pBicho.GetSector();

                    m_pBichoVictima.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, pMsgImp);
                    ActivaMasticado();

                    EntraEnInercia();
                }
                else
                {
                    GoTo(m_pBichoVictima.GetpDescPos(), VELOCIDAD_ATAQUE);
                }
            }
        }
        else
        {
            EntraEnRuta();
        }
    }

    /// <summary>
    /// Lets the last attack move run out; circling resumes only when the path tool has stopped
    /// executing.
    /// </summary>
    private void RunInercia()
    {
        if (m_pPathTool.GetEstado() != TPathFollowerEstado.PFOL_EJECUTANDO)
        {
            EntraEnAcoso();
        }
    }
    /// <summary>
    /// m_iTimerSecuencia holds the death animation length set in OnMsg_Impacto and loses one per
    /// Run. Example: a length of 3 is counted down on three calls and the fourth starts the still
    /// death animation and enters ST_MUERTO.
    /// </summary>
    private void RunMuriendo()
    {
        if (m_iTimerSecuencia != 0)
        {
            m_iTimerSecuencia--;
        }
        else
        {
            m_pBicho.Anim_SetSecLibre((uint)Sequence.SEC_MORIR_NADANDO_QUIETO, -1.0f, 1.0f);
            SetNuevoEstado(TEstado.ST_MUERTO);
        }
    }

    private void RunMuerto()
    {
    }

    private void SetNuevoEstado(TEstado uEstado)
    {
        m_uEstadoAnterior = m_uEstado;
        m_uEstado = uEstado;
        m_bCambioDeEstado = true;
    }

    /// <summary>
    /// Restarts the named route from stop 0 going forward and forgets the victim; if GetRuta gives
    /// null, RunEnRuta issues no moves. CompruebaVista, later in the same RunEstado, can pick a
    /// victim again, so a target still in view brings the shark back to ACOSO next tick with a
    /// fresh harassment time.
    /// </summary>
    private void EntraEnRuta()
    {
        m_pPathTool.Para();

        m_pBichoVictima = null;
        m_pRuta = Globals.g_pMundo.GetIntendencia().GetRuta(m_aszNombreRuta);

        m_EstadoRuta.iDireccion = 1;
        m_EstadoRuta.iEscalaActual = 0;

        SetNuevoEstado(TEstado.ST_ENRUTA);
    }

    /// <summary>
    /// Harassment length depends on the victim (GetTiempoDeAcoso); the circling angle starts 180
    /// degrees from the shark's current heading.
    /// </summary>
    private void EntraEnAcoso()
    {
        m_uTiempoRestanteDeAcoso = GetTiempoDeAcoso(m_pBichoVictima);
        TAngulo AngInicial = new TAngulo();

        AngInicial.SetSuma(m_pBicho.GetAngulo(), TAngulo.c_180_Ang);
        InitGiroEnTornoA(AngInicial);

        SetNuevoEstado(TEstado.ST_ACOSO);
    }

    /// <summary>
    /// Clearing the bite flag means only a collision after entering ATAQUE triggers the bite.
    /// </summary>
    private void EntraEnAtaque()
    {
        m_uTiempoRestanteDeAcoso = TIEMPOACOSO_DESCONOCIDO;
        m_bVictimaMordida = false;
        SetNuevoEstado(TEstado.ST_ATAQUE);
    }
    private void EntraEnInercia()
    {
        SetNuevoEstado(TEstado.ST_ATAQUEINERCIA);
    }

    /// <summary>
    /// Any impact, whatever its type, kills the shark: it stops moving, stops seeing and being
    /// seen, drops to zero life, can no longer be shot, and plays the swimming death animation
    /// whose length becomes the MURIENDO countdown. The dummy is hidden, and RunDummy only acts
    /// while EstaMuertoOMuriendo is false. A second impact repeats all this, restarting the
    /// countdown even from ST_MUERTO.
    /// </summary>
    private void OnMsg_Impacto(TMsgImpacto pImpactoMsg)
    {
        SetNuevoEstado(TEstado.ST_MURIENDO);

        m_pPathTool.Para();
        m_pBicho.GetVista().DesactivaVista();
        m_pBicho.GetFlagsVisibilidad().ClearAll();
        m_pBicho.SetVidaActual(0);
        m_pBicho.GetFlagsCursor().Clear(CBicho.TFlagsCursor.FL_CUR_DISPARABLE);
        m_pBicho.PonFlagMuerto();

        m_pBicho.Anim_SetSecLibre((uint)Sequence.SEC_MORIR_NADANDO, -1.0f, 1.0f);
        m_iTimerSecuencia = m_pBicho.Anim_GetLongitudSecuencia((uint)Sequence.SEC_MORIR_NADANDO);

        m_pBicho.GetMotor().Muerete();
        DesactivaDummy();
    }

    /// <summary>
    /// Only marks the bite; RunAtaque acts on it on its next call.
    /// </summary>
    private void OnMsg_ColisionDinamica(CBicho pColisionDatos)
    {
        if (pColisionDatos == m_pBichoVictima)
        {
            m_bVictimaMordida = true;
        }
    }

    /// <summary>
    /// Only V_IR_A_PUNTO stops are supported, swum at route speed; any other verb ends the route.
    /// </summary>
    private void EjecutaAccionDeTrayectoria(CEscala.TAccion pAccion)
    {
        CEscala.TVerbo iVerbo = pAccion.Verbo;

        if (iVerbo == CEscala.TVerbo.V_IR_A_PUNTO)
        {
            CEscala.TAcc_IrAPunto pLocal = (CEscala.TAcc_IrAPunto)(pAccion);
            
            GoTo(pLocal.DescPos, VELOCIDAD_RUTA);
        }
        else
        {
            m_pRuta = null;
        }
    }

    /// <summary>
    /// Uses the first matching visibility flag, checked in the order corpse (1), HAB_ALIADO (2),
    /// soldier (5), ally (3), with 0 for null or none; creatures with their own initiative get 10
    /// more. Example: a soldier with initiative scores 15, an ally without scores 3.
    /// </summary>
    private int GetPrioridad(CBicho pBicho)
    {
        uint iPrioridad = PRIORIDAD_NULA;

        if (pBicho != null)
        {
            CBitArray cBits = pBicho.GetFlagsVisibilidad();

            if (cBits.IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_CADAVER))
            {
                iPrioridad = PRIORIDAD_CADAVER;
            }
            else if (cBits.IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO))
            {
                iPrioridad = PRIORIDAD_ZODIAC;
            }
            else if (cBits.IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_SOLDADO))
            {
                iPrioridad = PRIORIDAD_ALEMAN;
            }
            else if (cBits.IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_ALIADO))
            {
                iPrioridad = PRIORIDAD_ALIADO;
            }

            if (pBicho.CompruebaTienesIniciativaPropia())
            {
                iPrioridad += PESO_INICIATIVA_PROPIA;
            }
        }
        return (int)iPrioridad;
    }

    /// <summary>
    /// Number of RunAcoso calls spent circling before giving up: 100 for dead or dying, 750 for the
    /// allied side, 0 for the German side so DeboAcosar is false at once, and the uint maximum for
    /// any other side or null.
    /// </summary>
    private uint GetTiempoDeAcoso(CBicho pBicho)
    {
        uint uTiempoAcoso = TIEMPOACOSO_DESCONOCIDO;
        if (pBicho != null)
        {
            if (pBicho.EstaMuertoOMuriendo())
            {
                uTiempoAcoso = TIEMPOACOSO_CADAVER;
            }
            else if (pBicho.GetTipoBando() == TipoBando.TBA_ALIADO)
            {
                uTiempoAcoso = TIEMPOACOSO_ALIADO;
            }
            else if (pBicho.GetTipoBando() == TipoBando.TBA_ALEMAN)
            {
                uTiempoAcoso = TIEMPOACOSO_ALEMAN;
            }
            else
            {
                uTiempoAcoso = TIEMPOACOSO_DESCONOCIDO;
            }
        }
        return uTiempoAcoso;

    }
    /// <summary>
    /// Returns the creature to target, or null. A seen creature replaces the pick so far only if it
    /// has both a higher priority and a smaller Dist2Vector distance. Example: an ally (3) seen
    /// first at distance 50, then a soldier (5) at 80, leaves the ally chosen. The current victim
    /// is cleared when it is not among those seen.
    /// </summary>
    private CBicho CompruebaVista()
    {
        CVista pVista = m_pBicho.GetVista();
        TVector3 vMiPos = m_pBicho.GetPos();
        bool bVictimaVisible = false;
        CBicho pBichoElegido = null;
        float fDistMin = 100000000.0f;
        uint uPrioridadMax = PRIORIDAD_NULA;

        CDynamicSet<TBichoViendose> pTabBichosVistos = pVista.GetConjuntoBichosViendose();
        int iCount = pTabBichosVistos.Cuenta();
        for (int i = 0; i != iCount; i++)
        {
            CBicho pBicho = pTabBichosVistos.GetpElem(i).pBicho;

            if (pBicho == m_pBichoVictima)
            {
                bVictimaVisible = true;
            }
            uint uPrioridad = (uint)GetPrioridad(pBicho);
            if (uPrioridad > uPrioridadMax)
            {
                float fDist = GlobalMembers.Dist2Vector(pBicho.GetPos(), vMiPos);
                if (fDist < fDistMin)
                {
                    uPrioridadMax = uPrioridad;
                    pBichoElegido = pBicho;
                    fDistMin = fDist;
                }
            }
        }
        if (!bVictimaVisible)
        {
            m_pBichoVictima = null;
        }
        return pBichoElegido;
    }
    /// <summary>
    /// Guarded by m_bDummyActivo, so world activation, SetVisible and AttachDummy happen only on a
    /// switch from inactive; DesactivaDummy mirrors this.
    /// </summary>
    private void ActivaDummy()
    {
        if (!m_bDummyActivo)
        {
            CDummy pDummy = m_pBicho.GetDummy();
            Globals.g_pMundo.ActivaDummy(pDummy);
            pDummy.SetVisible();

            m_bDummyActivo = true;

            AttachDummy();
        }
    }
    private void DesactivaDummy()
    {
        if (m_bDummyActivo)
        {
            CDummy pDummy = m_pBicho.GetDummy();
            Globals.g_pMundo.DesactivaDummy(pDummy);
            pDummy.SetInvisible();
            m_bDummyActivo = false;
        }
    }
    /// <summary>
    /// While the shark lives, mirrors it onto the map of the scenario that GetDestinoSalidaBuceo
    /// returns for its own. If there is one and the shark's x,y lies on a deep-water sector there,
    /// the dummy is activated and placed at that point with the sector's height and the shark's
    /// heading; otherwise it is hidden and deactivated.
    /// </summary>
    private void RunDummy()
    {
        if (!m_pBicho.EstaMuertoOMuriendo())
        {
            CDummy pDummy = m_pBicho.GetDummy();
            int iIdEscenario = Globals.g_pMundo.GetDestinoSalidaBuceo(m_pBicho.m_nEscenario);

            if (iIdEscenario >= 0)
            {
                CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)iIdEscenario);
                TAngulo aAngulo = m_pBicho.GetAngulo();
                TVector3 vPos = m_pBicho.GetPos();

                TSector pSector = pMapa.FindSector(vPos.x, vPos.y);
                if (pSector != null && pSector.EsTerrenoAguaProfunda())
                {
                    vPos.z = pSector.GetAltura(vPos.x, vPos.y);
                    TDescriptorPosicion auxDescPos = new TDescriptorPosicion();
                    auxDescPos.Posicion = vPos;
                    auxDescPos.pSector = pSector;

                    ActivaDummy();
                    pDummy.ReposicionaEnPosicion(auxDescPos, aAngulo);
                    pDummy.SetVisible();
                    return;
                }
                else
                {
                    pDummy.SetInvisible();
                    DesactivaDummy();
                    return;
                }
            }
            else
            {
                pDummy.SetInvisible();
                DesactivaDummy();
            }
        }
    }
    private void ActivaMasticado()
    {
        m_uTiempoMasticando = MASTICADO_TIEMPO;
    }
    private void DesactivaMasticado()
    {
        m_uTiempoMasticando = 0;
    }
    /// <summary>
    /// Counts m_uTiempoMasticando down from MASTICADO_TIEMPO by one per Run after a bite; at 0 it
    /// stays 0.
    /// </summary>
    private void RunMasticado()
    {
        if (m_uTiempoMasticando != 0)
        {
            m_uTiempoMasticando--;
        }
        else
        {
            DesactivaMasticado();
        }
    }

    /// <summary>
    /// Works on a copy of the destination; if its sector is not valid for TMOV_ALIADO movement the
    /// shark is sent to its own position instead. The unit direction to the target goes to
    /// m_vecInerciaParaDerrape, and the path tool is stopped and given a fresh TMOV_TIBURON move,
    /// so each call replaces any move in progress.
    /// </summary>
    private void GoTo(TDescriptorPosicion DescPosDestino, float fSpeed)
    {
        TDescriptorPosicion auxDescPos = new TDescriptorPosicion(DescPosDestino);

        if (!CSEC.SectorEsValido(auxDescPos.pSector, m_pBicho, TTipoMovilidad.TMOV_ALIADO))
        {
            auxDescPos.CopyFrom(m_pBicho.GetpDescPos());
        }
        GlobalMembers.SubVector(ref m_vecInerciaParaDerrape, auxDescPos.Posicion, m_pBicho.GetPos());
        GlobalMembers.NormalizeVector(ref m_vecInerciaParaDerrape);

        m_pPathTool.Para();
        m_pPathTool.Mueve(auxDescPos.pSector, auxDescPos.Posicion, fSpeed, TTipoMovilidad.TMOV_TIBURON, true, CCond.TMODIF_NO_AGUA, 0.0f, true);

    }
    private void RunGoTo()
    {
        m_pPathTool.Run();
    }

    private bool CheckGoTo()
    {
        return true;
    }
    private bool GetBoolRnd()
    {
        return m_RandomGenerator.GetRandUnsigned(1) != 0;
    }
    private float GetRandomFloat(float fMax)
    {
        return m_RandomGenerator.GetRandFloat(fMax, 0);
    }
    /// <summary>
    /// Returns the point at fRadio from the pivot in the direction of m_AngGiroActual, rotated
    /// about Z, then advances that angle by TAngulo.c_10_Ang so consecutive calls walk round the
    /// circle.
    /// </summary>
    private TVector3 CalculaDestinoParaGiro(TVector3 vecPivote, float fRadio)
    {
        TVector3 AddVector = new TVector3();
        TVector3 vRadio = new TVector3(fRadio, 0, 0);
        float fSin, fCos;
        m_AngGiroActual.SinCos(out fSin, out fCos);

        GlobalMembers.AddRotatedVectorZ(ref AddVector, vecPivote, vRadio, fCos, fSin);
        m_AngGiroActual.SetSuma(m_AngGiroActual, TAngulo.c_10_Ang);

        return AddVector;
    }

    /// <summary>
    /// Traces a 3D move from the valid position towards the target; when the trace returns true the
    /// exact target is kept, otherwise the position the trace wrote back is used. With no resulting
    /// sector, or one not valid for TMOV_ALIADO, the valid position itself is returned.
    /// </summary>
    private TDescriptorPosicion CorrigePosicion(TVector3 v3PosDestino, TDescriptorPosicion DescPosValida)
    {
        TDescriptorPosicion DescPosDestino = new TDescriptorPosicion();
        DescPosDestino.DP_NULL();

        if (DescPosValida.pSector.GetMapa().TraceLineMove3D(DescPosValida.Posicion, v3PosDestino, DescPosValida.pSector, ref DescPosDestino.pSector, ref DescPosDestino.Posicion))
        {
            DescPosDestino.Posicion = v3PosDestino;
        }
        if ((DescPosDestino.pSector == null) || !CSEC.SectorEsValido(DescPosDestino.pSector, m_pBicho, TTipoMovilidad.TMOV_ALIADO))
        {
            DescPosDestino.CopyFrom(DescPosValida);
        }

        return DescPosDestino;
    }

    private void InitGiroEnTornoA(TAngulo AngInicial)
    {
        m_AngGiroActual.CopyFrom(AngInicial);
    }
    /// <summary>
    /// The pivot copy takes its z from GetZSuperficie and serves only as the fallback in
    /// CorrigePosicion; the circle point is computed from the original pivot position.
    /// </summary>
    private void StepGiroEnTornoA(TDescriptorPosicion DescPosPivote, float fRadio, float fVel)
    {
        TDescriptorPosicion DescPosValida = new TDescriptorPosicion(DescPosPivote);

        DescPosValida.Posicion.z = Globals.g_pMundo.GetDescEscenario(DescPosValida.pSector.GetIndiceEscenario()).GetZSuperficie(DescPosValida.pSector, DescPosValida.Posicion);
        TVector3 vecSig = CalculaDestinoParaGiro(DescPosPivote.Posicion, fRadio);

        GoTo(CorrigePosicion(vecSig, DescPosValida), fVel);
    }
    /// <summary>
    /// Above PRIORIDAD_ATAQUE means a soldier, or any creature with its own initiative.
    /// </summary>
    private bool DeboAtacar()
    {
        return (m_pBichoVictima != null && m_uPrioridadActual > PRIORIDAD_ATAQUE);
    }
    private bool DeboAcosar()
    {
        return (m_pBichoVictima != null && m_uTiempoRestanteDeAcoso != 0);
    }
    /// <summary>
    /// True at priority 1 or below, which sends an attack back to circling.
    /// </summary>
    private bool DeboDejarDeAtacar()
    {
        return (m_pBichoVictima != null && !(m_uPrioridadActual > PRIORIDAD_CADAVER));
    }

    // Atributos
    TEstado m_uEstado;
    TEstado m_uEstadoAnterior;

    /// <summary>
    /// Priority of m_pBichoVictima as of the last RunEstado.
    /// </summary>
    uint m_uPrioridadActual;
    /// <summary>
    /// RunAcoso calls left before the victim is given up.
    /// </summary>
    uint m_uTiempoRestanteDeAcoso;
    uint m_uTiempoMasticando;

    TVector3 m_vecInerciaParaDerrape;
    /// <summary>
    /// Angle around the victim for the next circle point.
    /// </summary>
    TAngulo m_AngGiroActual;

    bool m_bCambioDeEstado;
    bool m_bDummyActivo;
    bool m_bVictimaMordida;

    string m_aszNombreRuta;

    CRandom m_RandomGenerator = new CRandom();
    CRuta.TEstadoRuta m_EstadoRuta = new CRuta.TEstadoRuta();

    /// <summary>
    /// Run calls left of the death animation in ST_MURIENDO.
    /// </summary>
    int m_iTimerSecuencia;

    CPathTool m_pPathTool;

    CRuta m_pRuta;

    /// <summary>
    /// Current target; cleared by CompruebaVista when out of view and by EntraEnRuta.
    /// </summary>
    CBicho m_pBichoVictima;

    CUsoPuntoManejo m_pUsoPuntoManejo;

    //Constantes
    const uint ALTURA_AGUA = 2;
    const uint MASTICADO_TIEMPO = 10;

    const uint TIEMPOACOSO_CADAVER = 100;
    const uint TIEMPOACOSO_ALIADO = 750;
    const uint TIEMPOACOSO_ALEMAN = 0;
    /// <summary>
    /// The uint maximum, used for victims of no known side and on entering an attack.
    /// </summary>
    const uint TIEMPOACOSO_DESCONOCIDO = 0xFFFFFFFF;

    /// <summary>
    /// Initiative adds 10 to any rank, and only ranks above PRIORIDAD_ATAQUE lead to an attack.
    /// </summary>
    const int PESO_INICIATIVA_PROPIA = 10;
    const int PRIORIDAD_ALEMAN = 5;
    const int PRIORIDAD_ATAQUE = 4;
    const int PRIORIDAD_ALIADO = 3;
    const int PRIORIDAD_ZODIAC = 2;
    const int PRIORIDAD_CADAVER = 1;
    const int PRIORIDAD_NULA = 0;

    //radio de aproximación para abandonar el acoso
    const float ACOSORADIO_LONGITUD = 120.0f;        // longitud, en metros, de la ronda previa al ataque de cada tiburón
    const float ACOSORADIO_SEGMENTOS = 16.0f;        // numero de vueltas que dará cada tiburón antes de lanzarse a embestir
    const float ACOSORADIO_VARIACION = .1f;          // máxima variación permitida en el radio
    const uint ATAQUEINERCIA_SEGMENTOS = 14;       // una vez que le han mordido, cuántos segmentos de vuelta le dará a sus ofendidos, antes de
                                                   // mordisquear otra vez si hace falta (si no ha escapado)

    const float VELOCIDAD_RUTA = 2.5f;
    const float VELOCIDAD_GOACOSO = 7.0f;
    const float VELOCIDAD_ACOSO = 7.0f;
    const float VELOCIDAD_ATAQUE = 9.0f;
    const float VELOCIDAD_ATAQUEINERCIA = 9.0f;

    /// <summary>
    /// Maximum view range given to the vision in Attach.
    /// </summary>
    const float RADIO_VISTA = 200.0f;
}
