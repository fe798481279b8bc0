/// <summary>
/// Decides which graphic cursor to show while several controllable units are selected, and turns
/// mouse clicks in the world into orders for those units. GetCursorGrafico and EvVisor_ClickEnMundo
/// both follow the same order of checks: a unit under the cursor, then an area, then bare ground.
/// For each case the private helpers combine the abilities of every selected unit, often by ANDing
/// their flag masks, before choosing a cursor or verb. Some cases, such as windows, hiding places,
/// vehicles and moving to a point in formation, send orders to each unit directly. The others
/// return one verb that the click handler sends to every eligible unit. All loops share one
/// iterator field, so a helper must finish its walk with End before another helper that also walks
/// a list is called.
/// </summary>
public class CCursorSensibleMulti : CCursorLogicoMulti
{
    /// <summary>
    /// Single iterator shared by every method that walks a unit list. Each walk resets it with Set
    /// and closes it with End, so a method that walks a list must never call another such method in
    /// the middle of its loop, or the outer position is lost.
    /// </summary>
    private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();


    // ----- CONSTANTES ----

    private const uint FL_NADA_DEBAJO = 0;
    /// <summary>
    /// Bit values ORed into the local u32BicheroDebajo in EvVisor_ClickEnMundo. FL_NADA_DEBAJO (0)
    /// means neither a sensitive unit nor a sensitive area was found, which sends the click down
    /// the bare-ground path.
    /// </summary>
    private const uint FL_BICHO_SENSIBLE_DEBAJO = 1;
    private const uint FL_ZONA_SENSIBLE_DEBAJO = 2;


    // ----- MIEMBROS -----

    private CursorGrafico.Val m_nCursor;
    /// <summary>
    /// Stored by Init, cleared by BorraVars and written by Serialise, but not read anywhere in this
    /// class.
    /// </summary>
    private CursorGrafico.Val m_nCursorActivo;
    /// <summary>
    /// Starts equal to m_nCursor in Init and is saved with the other fields; BorraVars does not
    /// reset it.
    /// </summary>
    private CursorGrafico.Val m_nCursorGraficoActual;

    /// <summary>
    /// Verb used for a left click on bare ground that yields no terrain-specific verb. It is also
    /// the verb of every per-unit order sent by MandaOrdenIrAPuntoCentrado. V_NULO turns that
    /// fallback off.
    /// </summary>
    private TOrdenUsuario.Verbo.Val m_VerboObjeto;
    /// <summary>
    /// Verb placed in the order built on a right-button release. It is sent as is, even when it is
    /// V_NULO.
    /// </summary>
    private TOrdenUsuario.Verbo.Val m_VerboBotonDcho;

    /// <summary>
    /// Mask tested with IsAnySet against a unit's cursor flags. A match makes EsSensibleABicho
    /// return true before any ability check is done.
    /// </summary>
    private uint m_FlagsSensibilidad;
    private bool m_bBotonDerechoDesactiva;


    // ----- CICLO DE VIDA -----

    public CCursorSensibleMulti()
    { }

    /// <summary>
    /// Delegates to End, which does nothing unless IsOk reports a live state, so calling Dispose
    /// after End does no further work.
    /// </summary>
    public virtual void Dispose()
    {
        End();
    }


    // ----- METODOS -----
    public int Init(
                CursorGrafico.Val _Cursor,
                CursorGrafico.Val _CursorActivo,
                uint _FlagsSensibilidad = 0,
                TOrdenUsuario.Verbo.Val _VerboObjeto = TOrdenUsuario.Verbo.Val.V_NULO,
                TOrdenUsuario.Verbo.Val _VerboBotonDcho = TOrdenUsuario.Verbo.Val.V_NULO,
                bool _bBotonDerechoDesactiva = false)
    {
        // Resets the fields before the base initialisation, so a repeated Init never keeps values
        // from an earlier run when the base call fails.
        BorraVars();

        // The parameters are stored only when the base Init returns 0; otherwise the defaults from
        // BorraVars stay in place.
        if (base.Init() == 0)
        {
            m_nCursor = _Cursor;
            m_nCursorActivo = _CursorActivo;
            // The current graphic cursor starts as the idle cursor passed in.
            m_nCursorGraficoActual = m_nCursor;
            m_bBotonDerechoDesactiva = _bBotonDerechoDesactiva;
            m_FlagsSensibilidad = _FlagsSensibilidad;
            m_VerboObjeto = _VerboObjeto;
            m_VerboBotonDcho = _VerboBotonDcho;

        }

        // Success is judged by IsOk and not by the base return value. The result is 0 when the
        // object is usable and 1 when it is not.
        return IsOk() ? 0 : 1;
    }

    public override void End()
    {
        // Guarded by IsOk so that releasing and the base End run at most once per successful Init.
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }


    /// <summary>
    /// Returns true when the unit's cursor flags hit m_FlagsSensibilidad. Otherwise it returns true
    /// only if each listed unit can either use or drive pBicho. Each pass overwrites both booleans
    /// with the result for the current unit, so the loop stops at the first unit that can do
    /// neither, and false is returned. Example: unit A can only use it and unit B can only drive
    /// it, so both pass and the result is true. With an empty list both flags keep their initial
    /// true and the result is true. With a null list it is false.
    /// </summary>
    public override bool EsSensibleABicho(CBicho pBicho, CLinkedListPtr<CBicho> pListaBichosManejables)
    {
        bool bRet = false;

        if (pBicho.GetFlagsCursor().IsAnySet(m_FlagsSensibilidad))
            return true;

        if (pListaBichosManejables != null)
        {
            bool bEsUsable = true;
            bool bEsConducible = true;

            // The loop condition also tests the two booleans, which gives an early exit as soon as
            // one unit fails both checks.
            m_CBicho_Iter.Set(pListaBichosManejables);
            while (!m_CBicho_Iter.IsAtEnd && (bEsUsable || bEsConducible))
            {
                CBicho pBichoAliado = m_CBicho_Iter;

                bEsUsable = CompruebaBichoEsUsable(pBicho, pBichoAliado);
                bEsConducible = CompruebaBichoEsConducible(pBicho, pBichoAliado);

                m_CBicho_Iter++;
            }
            m_CBicho_Iter.End();

            // After an early exit both booleans are false. After a full walk they hold the results
            // for the last unit, which is true for at least one of them.
            bRet = bEsUsable || bEsConducible;
        }

        return bRet;
    }

    /// <summary>
    /// Reports no area as sensitive, whatever area or list it receives.
    /// </summary>
    public override bool EsSensibleAArea(CArea pAreaBajoCursor, CLinkedListPtr<CBicho> pListaBichosManejables)
    {
        return false;
    }

    /// <summary>
    /// Starts from the idle cursor m_nCursor. It changes the cursor only when both the position
    /// description and the unit list are non-null.
    /// </summary>
    public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CLinkedListPtr<CBicho> pListaBichosManejables)
    {
        CursorGrafico.Val Cursor = m_nCursor;

        // Without a position or a unit list there is nothing to test, so the idle cursor is
        // returned unchanged.
        if (pDescPosCursor != null && pListaBichosManejables != null)
        {
            CBicho pBichoBajoCursor = pDescPosCursor.pBichoBajoCursor;
            CArea pAreaBajoCursor = pDescPosCursor.pAreaBajoCursor;

            m_CBicho_Iter.Set(pListaBichosManejables);

            // Unlike EsSensibleABicho, each flag here latches. Once one unit fails a check the
            // flag stays false and that check is skipped for the remaining units, so a flag ends
            // true only if every unit passed. Example: both units can drive but only one can use,
            // so the result is usable false and drivable true, and SeleccionaCursorConducible
            // picks the cursor.
            bool bEsUsable = true;
            bool bEsConducible = true;
            bool bPuedeNadar = true; // canijos no pueden nadar
            while (!m_CBicho_Iter.IsAtEnd)
            {
                CBicho pBichoAliado = m_CBicho_Iter;
                TInfoAliado pInfoAliado = pBichoAliado.GetInfoAliado();

                // With no unit under the cursor, a sector that auto-transfers pedestrians gives
                // the PASO cursor. The same value is written on every pass, so it is set once in
                // effect. The swim test below can still override it.
                if (pBichoBajoCursor != null)
                {
                    if (bEsUsable)
                        bEsUsable = CompruebaBichoEsUsable(pBichoBajoCursor, pBichoAliado);

                    if (bEsConducible)
                        bEsConducible = CompruebaBichoEsConducible(pBichoBajoCursor, pBichoAliado);
                }
                else if (pDescPosCursor.pSector != null && pDescPosCursor.pSector.EsAutoTransferPeatones())
                {
                    Cursor = CursorGrafico.Val.PASO;
                }

                // The swim flag is collected on every pass, whether or not a unit lies under the
                // cursor, so it covers the whole selection.
                if (!pInfoAliado.FlagsPuedo.IsSet(4u))
                    bPuedeNadar = false;

                m_CBicho_Iter++;
            }
            m_CBicho_Iter.End();

            // The usable result takes priority. A unit that every selected unit can both use and
            // drive gets the usable cursor.
            if (pBichoBajoCursor != null)
            {
                if (bEsUsable)
                    Cursor = SeleccionaCursorUsable(pBichoBajoCursor, pListaBichosManejables);
                else if (bEsConducible)
                    Cursor = SeleccionaCursorConducible(pBichoBajoCursor, pListaBichosManejables);
            }
            else if (pAreaBajoCursor == null)
            {
                // The swim cursor needs no unit and no area under the cursor, a deep-water or
                // underwater sector, and the 4u bit in FlagsPuedo for every selected unit.
                if ((pDescPosCursor.pSector != null && (pDescPosCursor.pSector.EsTerrenoAguaProfunda() || pDescPosCursor.pSector.EsTerrenoSubmarino())) && bPuedeNadar)
                    Cursor = CursorGrafico.Val.NADAR;
            }
        }

        return Cursor;
    }

    /// <summary>
    /// Returns the setting given to Init, or the one restored by Serialise.
    /// </summary>
    public override bool CompruebaBotonDerechoDesactiva()
    {
        return m_bBotonDerechoDesactiva;
    }

    /// <summary>
    /// Builds one TOrdenUsuario from the click. When bOk ends true it sends that order to the
    /// selected units. Paths that order units one by one (window jump, hiding, grouped move to a
    /// point, boarding a vehicle) leave bOk false so the shared dispatch at the end does not repeat
    /// them. Input types other than a right release, left click or left double click produce no
    /// order.
    /// </summary>
    public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CLinkedListPtr<CBicho> pListaBichosManejables)
    {
        TOrdenUsuario Orden = new TOrdenUsuario();
        bool bOk = false;
        // Defaults are filled first so that fields not set by the chosen branch still hold defined
        // values when the order is sent.
        Orden.RellenaValoresPorDefecto();
        TOrdenUsuario.Verbo.Val Verbo = TOrdenUsuario.Verbo.Val.V_NULO;

        switch (pInfoPulsacion.pEvInput.Tipo)
        {
            case TEvInput.TTipo.RIGHTUNCLICK:
                // A right release sends the configured verb without looking at what lies under the
                // cursor.
                Orden.m_Verbo = m_VerboBotonDcho;
                bOk = true;
                break;

            case TEvInput.TTipo.LEFTCLICK:
            case TEvInput.TTipo.LEFTDOUBLECLICK:
                // A double click differs from a single click only in setting the CORRE mode, which
                // later selection helpers receive as their running flag.
                if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
                    Orden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;

                uint u32BicheroDebajo = FL_NADA_DEBAJO;
                TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;
                // A unit under the cursor wins over an area. Once the unit is found sensitive, the
                // area and bare-ground paths are skipped even if no verb results, because the flag
                // set here blocks the bare-ground check.
                if (pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pListaBichosManejables))
                {
                    u32BicheroDebajo |= FL_BICHO_SENSIBLE_DEBAJO;
                    Orden.u.pBicho = pDescPosCursor.pBichoBajoCursor;
                    Verbo = SeleccionaVerboOrdenConBichoBajoCursor(pDescPosCursor.pBichoBajoCursor, pListaBichosManejables, Orden.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
                    // Window jumps and hiding choose a verb per unit or limit orders to free
                    // places, so they are sent here and the shared dispatch is disabled.
                    if (Verbo == TOrdenUsuario.Verbo.Val.V_SALTA_POR_TRANSFER)
                    {
                        MandaVerboSaltoVentana(pDescPosCursor.pBichoBajoCursor, pListaBichosManejables, Orden.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
                        bOk = false;
                    }
                    else if (Verbo == TOrdenUsuario.Verbo.Val.V_ESCONDETE)
                    {
                        MandaVerboEsconderse(pDescPosCursor.pBichoBajoCursor, pListaBichosManejables, Orden.m_Modo == TOrdenUsuario.Modo.Val.CORRE);
                        bOk = false;
                    }
                    else if (Verbo != TOrdenUsuario.Verbo.Val.V_NULO)
                    {
                        // Any other non-null verb targets the unit under the cursor through
                        // Orden.u.pBicho, set just above.
                        Orden.m_Verbo = Verbo;
                        bOk = true;
                    }

                }
                else if (pDescPosCursor.pAreaBajoCursor != null && EsSensibleAArea(pDescPosCursor.pAreaBajoCursor, pListaBichosManejables))
                {
                    u32BicheroDebajo |= FL_ZONA_SENSIBLE_DEBAJO;
                    Verbo = SeleccionaVerboOrdenConAreaBajoCursor(pDescPosCursor.pAreaBajoCursor, pListaBichosManejables);
                    // For a climbable wall, CalcPoints fills the two positions and sectors of the
                    // order. The cast assumes that an area producing V_ESCALA_MURO is a
                    // CAreaMuroEscalable.
                    if (Verbo == TOrdenUsuario.Verbo.Val.V_ESCALA_MURO)
                    {
                        ((CAreaMuroEscalable)pDescPosCursor.pAreaBajoCursor).CalcPoints(pDescPosCursor.PosMapa, pDescPosCursor.pTransMundo,
                            ref Orden.u.InfoPosiciones.Pos[0].Posicion, ref Orden.u.InfoPosiciones.Pos[0].pSector, ref Orden.u.InfoPosiciones.Pos[1].Posicion, ref Orden.u.InfoPosiciones.Pos[1].pSector);
                        bOk = true;
                    }
                }

                // Reached only when neither a sensitive unit nor a sensitive area set a bit. The
                // target position and sector come from the click point.
                if (u32BicheroDebajo == FL_NADA_DEBAJO)
                {
                    Verbo = SeleccionaVerboOrdenConNadaBajoCursor(pDescPosCursor, pListaBichosManejables);

                    Orden.u.Pos.Posicion = pDescPosCursor.PosMundo;
                    Orden.u.Pos.pSector = pDescPosCursor.pSector;

                    // With no terrain verb, the fallback m_VerboObjeto is used only when the click
                    // hit a sector. MandaOrdenIrAPuntoCentrado then sends each unit its own
                    // spread-out target, and bOk stays false so the single-point order is not sent
                    // as well.
                    if (Verbo == TOrdenUsuario.Verbo.Val.V_NULO)
                    {
                        if (m_VerboObjeto != TOrdenUsuario.Verbo.Val.V_NULO && pDescPosCursor.pSector != null)
                        {
                            Orden.m_Verbo = m_VerboObjeto;

                            MandaOrdenIrAPuntoCentrado(pDescPosCursor, pListaBichosManejables, Orden.m_Modo);
                        }
                    }
                    else
                    {
                        // A terrain verb such as swimming to the point goes to every unit with the
                        // same clicked position.
                        Orden.m_Verbo = Verbo;
                        bOk = true;
                    }
                }

                break;
        }

        // Nothing is sent without a unit list, even when a verb was chosen.
        if (bOk && pListaBichosManejables != null)
        {
            // Opening an interior door goes to one unit only, the nearest eligible one, instead of
            // the whole selection.
            if (Orden.m_Verbo == TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR)
            {
                MandaOrdenAbrirPuertaInterior(Orden.u.pBicho, pListaBichosManejables, Orden.m_Modo);
            }
            else
            {
                CSubInterfazMultiple pSupInt = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple();

                m_CBicho_Iter.Set(pListaBichosManejables);
                while (!m_CBicho_Iter.IsAtEnd)
                {
                    CBicho pBicho = m_CBicho_Iter;

                    // Each unit must be able to take orders while multi-selected. A unit inside a
                    // vehicle only receives move-to-point verbs, as checked by
                    // OrdenValidaEstandoEnVehiculo.
                    if(Misc.AliadoPuedeRecibirOrdenesEstandoEnMultiseleccion(pBicho) && OrdenValidaEstandoEnVehiculo(pBicho, Orden.m_Verbo))
                        pSupInt.MandaOrdenABichoSeleccionado(Orden, pBicho);

                    m_CBicho_Iter++;
                }
                m_CBicho_Iter.End();
            }

        }
    }

    /// <summary>
    /// Reading clears the fields first so values that are not loaded keep their defaults. The base
    /// class is serialised before this class's fields. The read and write order and the widths
    /// below (byte for cursors, short for verbs) must stay fixed, or saved data will no longer
    /// match.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        int iRet = 0;

        if (_pRW.IsReading())
            BorraVars();

        iRet = base.Serialise(_pRW);

        // Own fields are handled only when the object is live and the base step returned 0. On a
        // failed base read the defaults set by BorraVars remain.
        if (IsOk() && iRet == 0)
        {
            // The same line writes the current value or returns the loaded one, depending on the
            // direction of _pRW, so one sequence serves both save and load.
            m_nCursor = (CursorGrafico.Val)_pRW.savType((byte)m_nCursor);
            m_nCursorActivo = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorActivo);
            m_nCursorGraficoActual = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorGraficoActual);

            m_VerboObjeto = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_VerboObjeto);
            m_VerboBotonDcho = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_VerboBotonDcho);

            m_FlagsSensibilidad = _pRW.savType(m_FlagsSensibilidad);
            m_bBotonDerechoDesactiva = _pRW.savType(m_bBotonDerechoDesactiva);
        }

        return iRet;
    }

    /// <summary>
    /// Restores the idle cursors, verbs and right-button setting. It does not touch
    /// m_FlagsSensibilidad or m_nCursorGraficoActual, which Init sets and Serialise loads
    /// explicitly.
    /// </summary>
    public override void BorraVars()
    {
        m_nCursor = CursorGrafico.Val.DEFECTO;
        m_nCursorActivo = CursorGrafico.Val.DEFECTO;
        m_bBotonDerechoDesactiva = false;

        m_VerboObjeto = TOrdenUsuario.Verbo.Val.V_NULO;
        m_VerboBotonDcho = TOrdenUsuario.Verbo.Val.V_NULO;
    }

    /// <summary>
    /// Holds no resources of its own. End calls it before the base End.
    /// </summary>
    public override void LiberaVars()
    {
    }


    // ----- METODOS PRIVADOS -----

    private bool CompruebaBichoEsUsable(CBicho pBichoBajoCursor, CBicho pBichoManejable)
    {
        // True when the unit under the cursor has usable flags that overlap the manageable unit's
        // FlagsPuedeUsar, and it is not a window. Hiding places add further conditions below. A
        // zero mask on either side is rejected before the overlap test.
        bool bRet = false;

        CFlags FlagUsable = pBichoBajoCursor.GetFlagsUsable();
        CFlags FlagPuedeUsar = pBichoManejable.GetInfoAliado().FlagsPuedeUsar;

        if (FlagUsable.GetVal() != 0 && FlagPuedeUsar.GetVal() != 0 &&
            FlagPuedeUsar.IsAnySet(FlagUsable.GetVal()))
        {
            bRet = pBichoBajoCursor.GetTipoBicho() != TipoBicho.TPB_VENTANA;
        }

        TipoBicho tipo = pBichoBajoCursor.GetTipoBicho();
        // A hiding place that passed the overlap test is usable only if its TInfoEscondite exists
        // and is not EsParaCanijos, or the unit has the 1024u flag. The unit must also lack the
        // 262144u general flag, and at least one place must be free. bRet is cleared first so that
        // any missing piece gives false.
        if (tipo == TipoBicho.TPB_ESCONDITE || tipo == TipoBicho.TPB_ESCONDITEFOSA)
        {
            if (bRet)
            {
                TInfoAliado pIA = pBichoManejable.GetInfoAliado();
                TInfoEscondite pE = pBichoBajoCursor.GetInfoEspecial() as TInfoEscondite;
                bRet = false;
                if (pE != null && pIA != null)
                {
                    if (!pE.EsParaCanijos() || pBichoManejable.GetFlags().IsSet(1024u))
                    {
                        if (!pIA.FlagsGenerales.IsSet(262144u) && pE.GetNumSitiosLibres() != 0)
                            bRet = true;
                    }
                }
            }
        }

        return bRet;
    }

    private bool CompruebaBichoEsConducible(CBicho pBichoBajoCursor, CBicho pBichoManejable)
    {
        // True when the conducible flags overlap the unit's FlagsPuedeConducir, the target has a
        // CHabitaculo, and either CalcNumAlemanes is zero or EsMontableAunHabiendoAlemanes allows
        // mounting anyway. A target without a habitaculo is never drivable here.
        bool bRet = false;

        CFlags FlagConducible = pBichoBajoCursor.GetFlagsConducible();
        CFlags FlagPuedeConducir = pBichoManejable.GetInfoAliado().FlagsPuedeConducir;

        if (FlagConducible.GetVal() != 0 && FlagPuedeConducir.GetVal() != 0 &&
            FlagPuedeConducir.IsAnySet(FlagConducible.GetVal()))
        {
            CHabitaculo pHabitaculo = pBichoBajoCursor.GetHabitaculo();
            if (pHabitaculo != null)
            {
                if (pHabitaculo.CalcNumAlemanes() == 0 || (pHabitaculo.EsMontableAunHabiendoAlemanes()))
                    bRet = true;
            }
        }

        return bRet;
    }

    private CursorGrafico.Val SeleccionaCursorUsable(CBicho pBichoBajoCursor, CLinkedListPtr<CBicho> pListaBichosManejables)
    {
        // SENSIBLE is returned when the combined abilities do not overlap the target, and also for
        // target types with no case below.
        CursorGrafico.Val Cursor = CursorGrafico.Val.SENSIBLE;

        // calculamos un flag de lo que pueden usar todos los manejables
        m_CBicho_Iter.Set(pListaBichosManejables);
        // The first unit's mask is read before the loop and the iterator is then advanced, so the
        // list must not be empty. Each further unit is ANDed in, leaving only the abilities shared
        // by all. Example: masks 0b0110 and 0b0011 combine to 0b0010.
        uint u32Flag = ((CBicho)m_CBicho_Iter).GetInfoAliado().FlagsPuedeUsar.GetVal();
        CFlags FlagUsable = new CFlags();
        CFlags FlagsUsableBajoCursor = pBichoBajoCursor.GetFlagsUsable();

        m_CBicho_Iter++;
        while (!m_CBicho_Iter.IsAtEnd)
        {
            uint u32FlagActual = ((CBicho)m_CBicho_Iter).GetInfoAliado().FlagsPuedeUsar.GetVal();
            u32Flag &= u32FlagActual;

            m_CBicho_Iter++;
        }
        m_CBicho_Iter.End();

        FlagUsable.Set(u32Flag);

        if (FlagUsable.GetVal() != 0 && FlagsUsableBajoCursor.GetVal() != 0 &&
            FlagUsable.IsAnySet(FlagsUsableBajoCursor.GetVal()))
        {
            CHabitaculo pHabitaculo = pBichoBajoCursor.GetHabitaculo();
            // A vehicle or lift is treated as such only if it has a habitaculo and can be boarded
            // given CalcNumAlemanes. Otherwise the cursor is chosen by the target's TipoBicho.
            if (pHabitaculo != null && (pHabitaculo.CalcNumAlemanes() == 0 || pHabitaculo.EsMontableAunHabiendoAlemanes()))
            {
                switch (pHabitaculo.GetTipo())
                {

                    case CHabitaculo.TType.CAMION:
                    case CHabitaculo.TType.TANQUE:
                    case CHabitaculo.TType.TANQUE_ANFIBIO:
                    case CHabitaculo.TType.WILLIS:
                        Cursor = CursorGrafico.Val.USAR_VEHICT;
                        break;

                    case CHabitaculo.TType.ZODIAC:
                    case CHabitaculo.TType.LANCHA_MOTORA:
                        Cursor = CursorGrafico.Val.USAR_VEHICAGUA;
                        break;

                    case CHabitaculo.TType.ASCENSOR:
                        // A lift that has the initiative of its own movement keeps the SENSIBLE
                        // cursor instead of USAR.
                        if (!pBichoBajoCursor.GetMotor().TengoIniciativaMovimiento())
                            Cursor = CursorGrafico.Val.USAR;

                        break;
                    default:
                        Cursor = CursorGrafico.Val.USAR;
                        break;
                }
            }
            else
            {
                switch (pBichoBajoCursor.GetTipoBicho())
                {
                    #region VALLA
                    case TipoBicho.TPB_VALLA:
                        Cursor = CursorGrafico.Val.SENSIBLE;
                        break;
                    #endregion

                    #region PUERTA
                    case TipoBicho.TPB_ACCESOCABLE:
                        Cursor = CursorGrafico.Val.TREPAR_POSTE;
                        break;

                    case TipoBicho.TPB_PUERTASECTOR:
                        // Door cursors also depend on lock state and on whether the whole
                        // selection may pass, so they are delegated.
                        Cursor = GetCursorPuertaSector(pBichoBajoCursor, pListaBichosManejables);
                        break;

                    case TipoBicho.TPB_PUERTA:
                        Cursor = GetCursorPuerta(pBichoBajoCursor, pListaBichosManejables);
                        break;
                    #endregion

                    #region ESCALA
                    case TipoBicho.TPB_ESCALA:
                    case TipoBicho.TPB_ACCESOESCALA:
                    case TipoBicho.TPB_ESCALA_ENROLLABLE:
                        Cursor = CursorGrafico.Val.USAR_ESCALA;
                        break;
                    #endregion

                    #region ESCONDITE
                    case TipoBicho.TPB_ESCONDITE:
                    case TipoBicho.TPB_ESCONDITEFOSA:
                        Cursor = CursorGrafico.Val.ESCONDERSE;
                        break;
                    #endregion

                    default:
                        break;
                }
            }
        }

        return Cursor;
    }

    private CursorGrafico.Val SeleccionaCursorConducible(CBicho pBichoBajoCursor, CLinkedListPtr<CBicho> pListaBichosManejables)
    {
        // USAR_VEHICT is also the result when no type-specific case matches. That includes a
        // habitaculo with a nonzero CalcNumAlemanes, since this method has no
        // EsMontableAunHabiendoAlemanes exception.
        CursorGrafico.Val Cursor = CursorGrafico.Val.USAR_VEHICT;

        // calculamos un flag de lo que pueden conducir todos los manejables
        m_CBicho_Iter.Set(pListaBichosManejables);
        // Same AND reduction as in SeleccionaCursorUsable, here over FlagsPuedeConducir. The first
        // element is read before the loop, so the list must not be empty.
        uint u32Flag = ((CBicho)m_CBicho_Iter).GetInfoAliado().FlagsPuedeConducir.GetVal();
        CFlags FlagConducible = new CFlags();
        CFlags FlagsConducible = pBichoBajoCursor.GetFlagsConducible();

        m_CBicho_Iter++;
        while (!m_CBicho_Iter.IsAtEnd)
        {
            uint u32FlagActual = ((CBicho)m_CBicho_Iter).GetInfoAliado().FlagsPuedeConducir.GetVal();
            u32Flag &= u32FlagActual;

            m_CBicho_Iter++;
        }
        m_CBicho_Iter.End();

        FlagConducible.Set(u32Flag);

        if (FlagConducible.GetVal() != 0 && FlagsConducible.GetVal() != 0 &&
            FlagConducible.IsAnySet(FlagsConducible.GetVal()))
        {
            CHabitaculo pHabitaculo = pBichoBajoCursor.GetHabitaculo();
            if (pHabitaculo != null)
            {
                if (pHabitaculo.CalcNumAlemanes() == 0)
                {
                    // TANQUE_ANFIBIO has no case here and falls to USAR through the default,
                    // unlike in SeleccionaCursorUsable.
                    switch (pHabitaculo.GetTipo())
                    {
                        case CHabitaculo.TType.CAMION:
                        case CHabitaculo.TType.WILLIS:
                        case CHabitaculo.TType.TANQUE:
                            Cursor = CursorGrafico.Val.USAR_VEHICT;
                            break;

                        case CHabitaculo.TType.ZODIAC:
                        case CHabitaculo.TType.LANCHA_MOTORA:
                            Cursor = CursorGrafico.Val.USAR_VEHICAGUA;
                            break;

                        case CHabitaculo.TType.ASCENSOR:
                            if (!pBichoBajoCursor.GetMotor().TengoIniciativaMovimiento())
                                Cursor = CursorGrafico.Val.USAR;

                            break;
                        default:
                            Cursor = CursorGrafico.Val.USAR;
                            break;
                    }
                }
            }
        }

        return Cursor;
    }

    /// <summary>
    /// Spreads the selection around the clicked point. The target is first moved to a point every
    /// unit can reach. Units are then sorted by squared distance to that point, farthest first.
    /// Each unit in turn claims the nearest free offset from the formation table, and its final
    /// point is checked against the map before an m_VerboObjeto order is sent to it. Nothing
    /// happens without the sub-interface or a target sector.
    /// </summary>
    private void MandaOrdenIrAPuntoCentrado(TDescPosicionCursor pDescPosCursor,
        CLinkedListPtr<CBicho> pListaBichosManejables, TOrdenUsuario.Modo.Val Modo)
    {
        CSubInterfazMultiple pSupInt = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple();

        if (pSupInt != null && pDescPosCursor.pSector != null)
        {
            TOrdenUsuario Orden = new TOrdenUsuario();
            Orden.RellenaValoresPorDefecto();

            TVector3 PosObjetivo = pDescPosCursor.PosMundo;
            TSector pSectorObjetivo = pDescPosCursor.pSector;
            // Fixed tables of ten entries. Pri_RellenaTablasAliadosYPosiciones writes one entry
            // per listed unit, so the selection is expected to hold at most ten units.
            CBicho[] apBichosOrdenados = new CBicho[10];
            float[] pfDistancias2 = new float[10];
            TVector3[] pPosAliado = new TVector3[10];
            // posiciones relativas para apartar a los manejables
            float[][] pPosRel = new float[54][]{
				//0
				new float[2]{0, 0},
				//1
				new float[2]{-16, 0},
				//2
				new float[2]{16, 0},
				//3
				new float[2]{-32,  0},
				//4
				new float[2]{0,  0},
				//5
				new float[2]{32,  0},
				//6
				new float[2]{-20, -20},
				//7
				new float[2]{20, -20},
				//8
				new float[2]{-20, 20},
				//9
				new float[2]{20, 20},
				//10
				new float[2]{0, -25},
				//11
				new float[2]{-25, 0},
				//12
				new float[2]{0, 0},
				//13
				new float[2]{25, 0},
				//14
				new float[2]{0, 25},
				//15
				new float[2]{-40, -20},
				//16
				new float[2]{0, -20},
				//17
				new float[2]{40, -20},
				//18
				new float[2]{-40, 20},
				//19
				new float[2]{0, 20},
				//20
				new float[2]{40, 20},
				//21
				new float[2]{-40, -20},
				//22
				new float[2]{0, -20},
				//23
				new float[2]{40, -20},
				//24
				new float[2]{-40, 20},
				//25
				new float[2]{0, 20},
				//26
				new float[2]{40, 20},
				//27
				new float[2]{0, 20},
				//28
				new float[2]{-40, 0},
				//29
				new float[2]{-40, 40},
				//30
				new float[2]{-40, -40},
				//31
				new float[2]{0, 0},
				//32
				new float[2]{0, 40},
				//33
				new float[2]{0, -40},
				//34
				new float[2]{40, 0},
				//35
				new float[2]{0, -40},
				//36
				new float[2]{0, -40},
				//37
				new float[2]{40, -40},
				//38
				new float[2]{-40, 0},
				//39
				new float[2]{0, 0},
				//40
				new float[2]{40, 0},
				//41
				new float[2]{-40, 40},
				//42
				new float[2]{0, 40},
				//43
				new float[2]{40, 0},
				//44
				new float[2]{-40, 0},
				//45
				new float[2]{-40, 40},
				//46
				new float[2]{-40, -40},
				//47
				new float[2]{0, 0},
				//48
				new float[2]{0, 40},
				//49
				new float[2]{0, -40},
				//50
				new float[2]{40, 0},
				//51
				new float[2]{40, 40},
				//52
				new float[2]{40, 0},
				//53
				new float[2]{64, 0}
			};

            // The formation for n units uses n consecutive rows starting at row n(n-1)/2. One unit
            // uses row 0, two use rows 1 and 2, three use rows 3 to 5 ({-32,0}, {0,0}, {32,0}),
            // and four use rows 6 to 9.
            int iNumAliados = (int)pListaBichosManejables.Cuenta();
            Pri_RellenaTablasAliadosYPosiciones(pListaBichosManejables, apBichosOrdenados, pPosAliado);

            TVector3 PosValida = PosObjetivo;
            TSector pSectorValido = pSectorObjetivo;
            // Orders are sent only when every unit accepted the target or a nearest valid point
            // was found (result 0). Otherwise no unit is ordered.
            if (Pri_CompruebaCalculaPosYSectorValido(pListaBichosManejables, PosObjetivo, pSectorObjetivo,
                    ref PosValida, ref pSectorValido) == 0)
            {
                int i;
                for (i = 0; i < iNumAliados; ++i)
                {
                    // Squared distances are enough because they are only compared, in the sort.
                    pfDistancias2[i] = GlobalMembers.Dist2Vector(PosValida, pPosAliado[i]);
                }

                Pri_OrdenaAliadosYPosicionesPorDistanciaAlPuntoDestino(pfDistancias2, apBichosOrdenados, pPosAliado, iNumAliados);
                int iIndicePosAliado = 0;
                // Adds (n-1) + (n-2) + ... + 1 to get the start row of the group. Example: n = 4
                // gives 3 + 2 + 1 = 6.
                for (i = iNumAliados - 1; i > 0; --i)
                {
                    iIndicePosAliado += i;
                }

                for (i = 0; i < iNumAliados; ++i)
                {
                    TVector3 pPosIni = pPosAliado[i];
                    // iColorCorto holds the chosen row and pPosFinRel its offset. Both start
                    // empty, and offset zero is the fallback if every row is skipped.
                    int iColorCorto = 0;
                    TVector3 pPosFinRel = TVector3.Zero;

                    for (int j = 0; j < iNumAliados; ++j)
                    {
                        // Rows past the end of the table, and rows already marked -10000 by an
                        // earlier unit, are skipped. The table is rebuilt on each call, so marks
                        // never carry over between clicks.
                        if (iIndicePosAliado + j >= pPosRel.Length || pPosRel[iIndicePosAliado + j][0] == -10000 || pPosRel[iIndicePosAliado + j][1] == -10000)
                            continue;

                        TVector3 pPosFinRel2 = new TVector3(pPosRel[iIndicePosAliado + j][0], pPosRel[iIndicePosAliado + j][1], 0);

                        TVector3 pPosFin1 = TVector3.Zero;
                        TVector3 pPosFin2 = TVector3.Zero;
                        GlobalMembers.AddVector(ref pPosFin1, PosValida, pPosFinRel2);
                        GlobalMembers.AddVector(ref pPosFin2, PosValida, pPosFinRel);

                        float d1 = GlobalMembers.Dist2Vector(pPosFin1, pPosIni);
                        float d2 = GlobalMembers.Dist2Vector(pPosFin2, pPosIni);
                        // The first free row is always accepted. After that a row replaces the
                        // choice only if its world point is closer to this unit's current position
                        // than the point already chosen.
                        if (iColorCorto == 0 || d1 < d2)
                        {
                            // localizamos el color mas cercano y lo borramos
                            iColorCorto = iIndicePosAliado + j;
                            pPosFinRel = pPosFinRel2;
                        }

                    }
                    // The chosen row is marked taken so that later, nearer units cannot claim it.
                    // With a single unit the group starts at row 0 and is never marked, which is
                    // harmless because no other unit follows.
                    if (iColorCorto != 0)
                    {
                        pPosRel[iColorCorto][0] = -10000;
                        pPosRel[iColorCorto][1] = -10000;
                    }

                    TVector3 pPosFinal = TVector3.Zero;
                    GlobalMembers.AddVector(ref pPosFinal, PosValida, pPosFinRel);

                    TSector pSectorFinal = null;
                    // Clamps the offset point to a reachable sector and a free straight path from
                    // the centre, and sets its height.
                    Pri_CompruebaReCalculaPosicionFinal(ref pPosFinal, ref pSectorFinal,
                        apBichosOrdenados[i], PosValida, pSectorValido);

                    // One order object is reused. Mode, verb and target are overwritten on each
                    // pass before it is sent.
                    Orden.m_Modo = Modo;

                    Orden.m_Verbo = m_VerboObjeto;
                    Orden.u.Pos.Posicion = pPosFinal;
                    Orden.u.Pos.pSector = pSectorFinal;

                    if (Misc.AliadoPuedeRecibirOrdenesEstandoEnMultiseleccion(apBichosOrdenados[i]) && OrdenValidaEstandoEnVehiculo(apBichosOrdenados[i], Orden.m_Verbo))
                        pSupInt.MandaOrdenABichoSeleccionado(Orden, apBichosOrdenados[i]);

                }
            }
        }
    }

    /// <summary>
    /// Sends one interior-door order to the eligible unit nearest the door, by squared distance. A
    /// later unit replaces the choice only when strictly closer, so ties keep the earlier unit. If
    /// no unit passes both checks, no order is sent.
    /// </summary>
    private void MandaOrdenAbrirPuertaInterior(CBicho pPuerta, CLinkedListPtr<CBicho> pListaBichosManejables, TOrdenUsuario.Modo.Val Modo)
    {
        CSubInterfazMultiple pSupInt = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple();

        m_CBicho_Iter.Set(pListaBichosManejables);

        CBicho pBichoEncargado = null;
        float fDist = 0.0f;
        while (!m_CBicho_Iter.IsAtEnd)
        {
            CBicho pBicho = m_CBicho_Iter;

            if (Misc.AliadoPuedeRecibirOrdenesEstandoEnMultiseleccion(pBicho) && OrdenValidaEstandoEnVehiculo(pBicho, TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR))
            {
                float fDistActual = GlobalMembers.Dist2Vector(pPuerta.GetPos(), pBicho.GetPos());
                if (pBichoEncargado == null || fDist > fDistActual)
                {
                    pBichoEncargado = pBicho;
                    fDist = fDistActual;
                }
            }
            m_CBicho_Iter++;
        }
        m_CBicho_Iter.End();

        if (pBichoEncargado != null)
        {
            TOrdenUsuario Orden = new TOrdenUsuario();
            Orden.RellenaValoresPorDefecto();

            Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR;
            Orden.m_Modo = Modo;
            Orden.u.pBicho = pPuerta;

            pSupInt.MandaOrdenABichoSeleccionado(Orden, pBichoEncargado);
        }
    }

    private void Pri_RellenaTablasAliadosYPosiciones(CLinkedListPtr<CBicho> pListaBichosManejables,
        CBicho[] apBichosOrdenados, TVector3[] pPosAliado)
    {
        // Copies units and their current positions in list order into parallel arrays, one index
        // per unit. The arrays must be at least as long as the list.
        int iIndice = 0;
        m_CBicho_Iter.Set(pListaBichosManejables);
        while (!m_CBicho_Iter.IsAtEnd)
        {
            CBicho pAliado = m_CBicho_Iter;
            apBichosOrdenados[iIndice] = pAliado;
            pPosAliado[iIndice] = pAliado.GetPos();
            iIndice++;

            m_CBicho_Iter++;
        }

        m_CBicho_Iter.End();
    }

    private int Pri_CompruebaCalculaPosYSectorValido(CLinkedListPtr<CBicho> pListaBichosManejables, TVector3 PosObjetivo, TSector pSectorObjetivo, ref TVector3 PosValida, ref TSector ppSectorValido)
    {
        // Returns 0 when a point usable by all units was kept or found, and 1 if any unit had no
        // valid nearest point. ppSectorValido starts as the caller's target sector and may be
        // moved by earlier units, so later units are checked against the updated sector. A null
        // target sector returns 0 with the position unchanged.
        int iRet = 0;

        if (pSectorObjetivo != null)
        {
            m_CBicho_Iter.Set(pListaBichosManejables);
            while (!m_CBicho_Iter.IsAtEnd)
            {
                CBicho pAliado = m_CBicho_Iter;

                if (!CSEC.SectorEsValido(ppSectorValido, pAliado, TTipoMovilidad.TMOV_ALIADO, 0))
                {
                    // The search always starts from the original clicked point PosObjetivo and
                    // overwrites both the valid sector and the valid position.
                    if (!CSEC.PuntoValidoMasCercano(PosObjetivo, ppSectorValido, pAliado, ref ppSectorValido, ref PosValida, TTipoMovilidad.TMOV_ALIADO, 0))
                    iRet = 1;
                }

                m_CBicho_Iter++;
            }
            m_CBicho_Iter.End();
        }

        return iRet;
    }

    private void Pri_OrdenaAliadosYPosicionesPorDistanciaAlPuntoDestino(float[] pfDistancias2,
        CBicho[] apBichosOrdenados, TVector3[] pPosAliado, int iNumAliados)
    {
        // Bubble sort that swaps whenever the left distance is smaller, so the largest distance
        // ends first. Units and positions are swapped in step so all three arrays stay aligned.
        // Example: [4, 9, 1] becomes [9, 4, 1].
        for (int i = 0; i < iNumAliados - 1; ++i)
        {
            for (int j = 0; j < iNumAliados - 1; ++j)
            {
                if (pfDistancias2[j] < pfDistancias2[j + 1])
                {
                    float dAux = pfDistancias2[j];
                    pfDistancias2[j] = pfDistancias2[j + 1];
                    pfDistancias2[j + 1] = dAux;

                    CBicho pBichoAux = apBichosOrdenados[j];
                    apBichosOrdenados[j] = apBichosOrdenados[j + 1];
                    apBichosOrdenados[j + 1] = pBichoAux;

                    TVector3 posAux = pPosAliado[j];
                    pPosAliado[j] = pPosAliado[j + 1];
                    pPosAliado[j + 1] = posAux;
                }
            }
        }
    }

    private void Pri_CompruebaReCalculaPosicionFinal(ref TVector3 pPosFinal, ref TSector ppSectorFinal,
        CBicho pBichoSeleccionado, TVector3 PosValida, TSector pSectorValido)
    {
        // en vehiculos la posicion final es directamente la valida
        if (pBichoSeleccionado.GetBichoHabitaculoEnElQueEsta() != null)
        {
            pPosFinal = PosValida;
            ppSectorFinal = pSectorValido;
            return;
        }

        // Looks for the sector holding the offset point near the valid centre. If none is found,
        // or the unit may not stand there, the unit falls back to the centre itself.
        ppSectorFinal = pSectorValido.GetMapa().FindSectorCercano(PosValida, pPosFinal, pSectorValido);
        if (ppSectorFinal == null || !CSEC.SectorEsValido(ppSectorFinal, pBichoSeleccionado, TTipoMovilidad.TMOV_ALIADO, 0))
        {
            ppSectorFinal = pSectorValido;
            pPosFinal = PosValida;
        }

        // Diving is checked after crouching, so a unit that is both uses the diving mobility for
        // the trace.
        TTipoMovilidad eTipoMovilidad = TTipoMovilidad.TMOV_ALIADO;
        if (pBichoSeleccionado.EstaAgachado())
            eTipoMovilidad = TTipoMovilidad.TMOV_ALIADO_AGACHADO;
        if (pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_BUCEANDO)
            eTipoMovilidad = TTipoMovilidad.TMOV_ALIADO_BUCEANDO;
        TSector pSectorIntermedio = null;
        TVector3 PosIntermedia = TVector3.Zero;
        // When the straight path from the centre to the offset point is blocked for this mobility,
        // the unit stops at the intermediate point the trace returns instead.
        if (!pSectorValido.GetMapa().TraceLineMoveConMovilidadYEsquivables(
                PosValida, pPosFinal, pSectorValido, eTipoMovilidad,
                ref pSectorIntermedio, ref PosIntermedia, null, null))
        {
            ppSectorFinal = pSectorIntermedio;
            pPosFinal = PosIntermedia;
        }

        // The height is always taken from the final sector so the target sits on its floor.
        pPosFinal.z = ppSectorFinal.GetAltura(pPosFinal.x, pPosFinal.y);
    }

    private TOrdenUsuario.Verbo.Val SeleccionaVerboOrdenConBichoBajoCursor(CBicho pBichoBajoCursor, CLinkedListPtr<CBicho> pListaBichosManejables, bool _bCorriendo)
    {
        // Combines usable and drivable masks across all units, as the cursor helpers do. The
        // usable branch is taken whenever both the combined and the target usable masks are
        // nonzero, even without overlap. In that case the drivable branch is not tried. Boarding a
        // vehicle flagged with 1u is sent here directly and V_NULO is returned.
        TOrdenUsuario.Verbo.Val Verbo = TOrdenUsuario.Verbo.Val.V_NULO;

        // seleccionamos un flag de lo que pueden usar o conducir todos los manejables
        m_CBicho_Iter.Set(pListaBichosManejables);
        // The first unit is read before advancing, so the list must not be empty.
        CBicho pManejable = m_CBicho_Iter;
        uint u32Flag1 = pManejable.GetInfoAliado().FlagsPuedeUsar.GetVal();
        CFlags FlagUsable = new CFlags();
        CFlags FlagsUsableBajoCursor = pBichoBajoCursor.GetFlagsUsable();

        uint u32Flag2 = pManejable.GetInfoAliado().FlagsPuedeConducir.GetVal();
        CFlags FlagConducible = new CFlags();
        CFlags FlagsConducible = pBichoBajoCursor.GetFlagsConducible();

        m_CBicho_Iter++;
        while (!m_CBicho_Iter.IsAtEnd)
        {
            CBicho pManejableNext = m_CBicho_Iter;

            uint u32FlagAct1 = pManejableNext.GetInfoAliado().FlagsPuedeUsar.GetVal();
            uint u32FlagAct2 = pManejableNext.GetInfoAliado().FlagsPuedeConducir.GetVal();
            u32Flag1 &= u32FlagAct1;
            u32Flag2 &= u32FlagAct2;

            m_CBicho_Iter++;
        }
        m_CBicho_Iter.End();

        FlagUsable.Set(u32Flag1);
        FlagConducible.Set(u32Flag2);

        if (FlagUsable.GetVal() != 0 && FlagsUsableBajoCursor.GetVal() != 0)
        {
            if (FlagUsable.IsAnySet(FlagsUsableBajoCursor.GetVal()))
            {
                CHabitaculo pHabitaculo = pBichoBajoCursor.GetHabitaculo();
                if (pHabitaculo != null)
                {
                    CHabitaculo.TType eTipo = pHabitaculo.GetTipo();
                    // Vehicles without the 1u habitaculo flag give no verb and no order through
                    // this path.
                    if ((pHabitaculo.GetnFlags() & 1u) != 0)
                        MandaOrdenEntrarEnVehiculoOrdenadamente(pBichoBajoCursor, pListaBichosManejables, _bCorriendo);
                }
                else
                {
                    switch (pBichoBajoCursor.GetTipoBicho())
                    {
                        #region PUERTA
                        case TipoBicho.TPB_PUERTA:
                            // A door yields a verb only if the whole selection may use it and its
                            // TInfoPuerta exists. A submerged sector selects the underwater
                            // transfer verb.
                            if (!CompruebaPodemosUsarPuerta(pBichoBajoCursor, pListaBichosManejables))
                                break;
                            TInfoPuerta pInfoPuerta = (TInfoPuerta)pBichoBajoCursor.GetInfoEspecial();
                            if (pInfoPuerta == null)
                                break;
                            if (pBichoBajoCursor.GetSector().EsTerrenoSubmarino())
                                Verbo = TOrdenUsuario.Verbo.Val.V_USA_TRANSFER_SUMERGIDO;
                            else
                                Verbo = TOrdenUsuario.Verbo.Val.V_USA_TRANSFER;
                            break;

                        case TipoBicho.TPB_PUERTASECTOR:
                            if (CompruebaPodemosUsarPuertaSector(pBichoBajoCursor, pListaBichosManejables))
                                Verbo = TOrdenUsuario.Verbo.Val.V_ABRE_CIERRA_PUERTA_INTERIOR;
                            break;
                        #endregion

                        #region ESCALA
                        case TipoBicho.TPB_ESCALA:
                        case TipoBicho.TPB_ESCALA_ENROLLABLE:
                            Verbo = TOrdenUsuario.Verbo.Val.V_USA_ESCALA;
                            break;

                        case TipoBicho.TPB_ACCESOESCALA:
                            Verbo = TOrdenUsuario.Verbo.Val.V_USA_ACCESO_A_ESCALA;
                            break;
                        #endregion

                        #region ESCONDITE
                        case TipoBicho.TPB_ESCONDITE:
                        case TipoBicho.TPB_ESCONDITEFOSA:
                            Verbo = TOrdenUsuario.Verbo.Val.V_ESCONDETE;
                            break;
                        #endregion

                        default:
                            break;
                    }
                }
            }
        }
        else if (FlagConducible.GetVal() != 0 && FlagsConducible.GetVal() != 0 &&
            FlagConducible.IsAnySet(FlagsConducible.GetVal()))
        {
            CHabitaculo pHabitaculo = pBichoBajoCursor.GetHabitaculo();
            if (pHabitaculo != null)
            {
                // A lift gets its own verb before the 1u boarding check. Other drivable
                // habitaculos with that flag start the ordered boarding.
                if (pHabitaculo.GetTipo() == CHabitaculo.TType.ASCENSOR)
                    Verbo = TOrdenUsuario.Verbo.Val.V_USA_ASCENSOR;
                else if ((pHabitaculo.GetnFlags() & 1u) != 0)
                    MandaOrdenEntrarEnVehiculoOrdenadamente(pBichoBajoCursor, pListaBichosManejables, _bCorriendo);
            }
        }

        return Verbo;
    }
    private TOrdenUsuario.Verbo.Val SeleccionaVerboOrdenConAreaBajoCursor(CArea pAreaBajoCursor, CLinkedListPtr<CBicho> pListaBichosManejables)
    {
        // Returns V_ESCALA_MURO when the abilities shared by all units overlap the area's usable
        // flags, and V_NULO otherwise.
        TOrdenUsuario.Verbo.Val Verbo = TOrdenUsuario.Verbo.Val.V_NULO;

        // seleccionamos un flag de lo que pueden usar todos los manejables
        m_CBicho_Iter.Set(pListaBichosManejables);
        uint u32Flag = ((CBicho)m_CBicho_Iter).GetInfoAliado().FlagsPuedeUsar.GetVal();
        CFlags FlagUsable = new CFlags();
        CFlags FlagsUsableBajoCursor = pAreaBajoCursor.GetFlagsUsable();

        // The iterator is not advanced before this loop, so the first unit is ANDed with itself,
        // which leaves the value unchanged.
        while (!m_CBicho_Iter.IsAtEnd)
        {
            uint u32FlagAct = ((CBicho)m_CBicho_Iter).GetInfoAliado().FlagsPuedeUsar.GetVal();
            u32Flag &= u32FlagAct;

            m_CBicho_Iter++;
        }
        m_CBicho_Iter.End();

        FlagUsable.Set(u32Flag);

        if (FlagUsable.GetVal() != 0 && FlagsUsableBajoCursor.GetVal() != 0 &&
            FlagUsable.IsAnySet(FlagsUsableBajoCursor.GetVal()))
        {
            Verbo = TOrdenUsuario.Verbo.Val.V_ESCALA_MURO;
        }

        return Verbo;
    }
    private TOrdenUsuario.Verbo.Val SeleccionaVerboOrdenConNadaBajoCursor(TDescPosicionCursor pDescPosCursor, CLinkedListPtr<CBicho> pListaBichosManejables)
    {
        // Returns V_NADA_A_PUNTO only for a deep-water or underwater sector when every unit has
        // the 4u bit in FlagsPuedo. The loop stops at the first unit without it. An empty list
        // keeps the flag true.
        TOrdenUsuario.Verbo.Val Verbo = TOrdenUsuario.Verbo.Val.V_NULO;

        if (pDescPosCursor.pSector != null)
        {
            if (pDescPosCursor.pSector.EsTerrenoAguaProfunda() || pDescPosCursor.pSector.EsTerrenoSubmarino())
            {
                bool bEsAliadoCanijo = true;
                m_CBicho_Iter.Set(pListaBichosManejables);
                while (!m_CBicho_Iter.IsAtEnd && bEsAliadoCanijo)
                {
                    CBicho pManejableNext = m_CBicho_Iter;

                    if (!pManejableNext.GetInfoAliado().FlagsPuedo.IsSet(4u))
                        bEsAliadoCanijo = false;

                    m_CBicho_Iter++;
                }
                m_CBicho_Iter.End();

                if (bEsAliadoCanijo)
                    Verbo = TOrdenUsuario.Verbo.Val.V_NADA_A_PUNTO;
            }
        }

        return Verbo;
    }

    private void MandaVerboSaltoVentana(CBicho pVentana, CLinkedListPtr<CBicho> pListaBichosManejables, bool bCorriendo)
    {
        // Without window info nothing is sent. Otherwise each unit gets its own order with the
        // first jump variant it qualifies for.
        TInfoVentana pInfoVentana = (TInfoVentana)pVentana.GetInfoEspecial();
        if (pInfoVentana != null)
        {
            m_CBicho_Iter.Set(pListaBichosManejables);
            while (!m_CBicho_Iter.IsAtEnd)
            {
                CBicho pBicho = m_CBicho_Iter;
                TInfoAliado pInfoAliado = pBicho.GetInfoAliado();
                bool bImpulsado = false;
                // A fresh order is built for each unit so that one unit's verb never leaks into
                // the next.
                TOrdenUsuario Orden = new TOrdenUsuario();
                Orden.RellenaValoresPorDefecto();
                if (bCorriendo)
                    Orden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
                Orden.u.pBicho = pVentana;
                if (pInfoAliado != null)
                {
                    if (Misc.CompruebaPuedeSaltarPorVentana(pVentana, pBicho))
                    {
                        // Variants are tried in a fixed priority: jump with impulse (only when
                        // running), then to a ladder, cable, facade and gutter. Each needs its
                        // FlagsGenerales2 bit on the unit and the matching feature on the window.
                        // A unit that matches none receives no order.
                        if (pInfoAliado.FlagsGenerales2.IsSet(32u) && Misc.CompruebaPuedeSaltarPorVentanaConImpulso(pVentana, pBicho) && bCorriendo)
                        {
                            Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_CON_IMPULSO;
                            bImpulsado = true;
                        }
                        else if (pInfoAliado.FlagsGenerales2.IsSet(16u) && pInfoVentana.TieneEscalaDesenrollable())
                        {
                            Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_ESCALA;
                            bImpulsado = true;
                        }
                        else if (pInfoAliado.FlagsGenerales2.IsSet(2u) && pInfoVentana.TieneCable())
                        {
                            Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_CABLE;
                            bImpulsado = true;
                        }
                        else if (pInfoAliado.FlagsGenerales2.IsSet(1u) && pInfoVentana.TieneFachada())
                        {
                            Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_FACHADA;
                            bImpulsado = true;
                        }
                        else if (pInfoAliado.FlagsGenerales2.IsSet(8u) && pInfoVentana.TieneCanalon())
                        {
                            Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SALTA_POR_VENTANA_A_CANALON;
                            bImpulsado = true;
                        }
                    }
                }
                if (bImpulsado)
                    Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple().MandaOrdenABichoSeleccionado(Orden, pBicho);
                m_CBicho_Iter++;
            }
            m_CBicho_Iter.Set(pListaBichosManejables);
        }
    }

    /// <summary>
    /// A padlocked door shows the key cursor and a sealed one the torch cursor, before its type is
    /// looked at. Then the door type and whether the whole selection may pass choose the cursor.
    /// Type 2 with passage refused, and types without a case, keep PUERTA. Missing door info gives
    /// PUERTA_CERR.
    /// </summary>
    private CursorGrafico.Val GetCursorPuerta(CBicho pBicho, CLinkedListPtr<CBicho> pListaBichosSel)
    {
        CursorGrafico.Val Cursor = CursorGrafico.Val.PUERTA;
        TInfoPuerta pInfo = (TInfoPuerta)pBicho.GetInfoEspecial();
        // Evaluated before the info check, so the selection-wide entry test always runs.
        bool bPodemos = CompruebaPodemosUsarPuerta(pBicho, pListaBichosSel);

        if (pInfo != null)
        {
            if (pInfo.EstaCandada())
            {
                Cursor = CursorGrafico.Val.CONLLAVE;
                return Cursor;
            }

            if (pInfo.EstaSellada())
            {
                Cursor = CursorGrafico.Val.CONSOPLETE;
                return Cursor;
            }

            switch (pInfo.GetTipoPuerta())
            {
                case 3:
                case 6:
                    Cursor = bPodemos ? CursorGrafico.Val.AGUJERO : CursorGrafico.Val.NAGUJERO;
                    break;

                case 2:
                    if (!bPodemos)
                        break;

                    Cursor = CursorGrafico.Val.PASO;
                    break;

                case 1:
                    Cursor = bPodemos ? CursorGrafico.Val.USAR_VEHICAGUA : CursorGrafico.Val.NUSAR_VEHICAGUA;
                    break;

                case 4:
                    Cursor = bPodemos ? CursorGrafico.Val.USAR_VEHICAIRE : CursorGrafico.Val.NUSAR_VEHICAIRE;
                    break;

                case 0:
                    Cursor = bPodemos ? CursorGrafico.Val.PUERTA : CursorGrafico.Val.PUERTA_CERR;
                    break;
            }
        }
        else
        {
            Cursor = CursorGrafico.Val.PUERTA_CERR;
        }

        return Cursor;
    }

    /// <summary>
    /// Same mapping as GetCursorPuerta for sector doors, except that there is no sealed check. Only
    /// a padlock overrides the type-based cursor.
    /// </summary>
    private CursorGrafico.Val GetCursorPuertaSector(CBicho pBicho, CLinkedListPtr<CBicho> pListaBichosSel)
    {
        TInfoPuertaSector pInfo = (TInfoPuertaSector)pBicho.GetInfoEspecial();
        bool bPodemos = CompruebaPodemosUsarPuertaSector(pBicho, pListaBichosSel);
        CursorGrafico.Val Cursor = CursorGrafico.Val.PUERTA;

        if (pInfo != null)
        {
            if (pInfo.EstaCandada())
            {
                Cursor = CursorGrafico.Val.CONLLAVE;
                return Cursor;
            }

            switch (pInfo.GetTipoPuerta())
            {
                case 3:
                case 6:
                    Cursor = bPodemos ? CursorGrafico.Val.AGUJERO : CursorGrafico.Val.NAGUJERO;
                    break;

                case 2:
                    if (!bPodemos)
                        break;

                    Cursor = CursorGrafico.Val.PASO;
                    break;

                case 1:
                    Cursor = bPodemos ? CursorGrafico.Val.USAR_VEHICAGUA : CursorGrafico.Val.NUSAR_VEHICAGUA;
                    break;

                case 4:
                    Cursor = bPodemos ? CursorGrafico.Val.USAR_VEHICAIRE : CursorGrafico.Val.NUSAR_VEHICAIRE;
                    break;

                case 0:
                    Cursor = bPodemos ? CursorGrafico.Val.PUERTA : CursorGrafico.Val.PUERTA_CERR;
                    break;
            }
        }
        else
        {
            Cursor = CursorGrafico.Val.PUERTA_CERR;
        }

        return Cursor;
    }

    /// <summary>
    /// True only if every selected unit passes CompruebaElModoAlEntrarEsValido and the door is open
    /// to them. Any invulnerability mode counts as open regardless of door state. Otherwise every
    /// blocking condition in TInfoPuerta must be false, and missing info gives false.
    /// </summary>
    private bool CompruebaPodemosUsarPuerta(CBicho pPuerta, CLinkedListPtr<CBicho> pListaBichosSel)
    {
        bool bPuertaAbierta = false;
        bool bElModoDeEntraEsValido = true;

        m_CBicho_Iter.Set(pListaBichosSel);
        while (!m_CBicho_Iter.IsAtEnd && bElModoDeEntraEsValido)
        {
            if (!Misc.CompruebaElModoAlEntrarEsValido(pPuerta, m_CBicho_Iter))
                bElModoDeEntraEsValido = false;

            m_CBicho_Iter++;
        }
        m_CBicho_Iter.End();

        if (bElModoDeEntraEsValido)
        {
            if (Globals.g_pJuego.IsInvulnerable() || Globals.g_pJuego.IsInvulnerableProtas())
                bPuertaAbierta = true;
            else
            {
                TInfoPuerta pInfo = (TInfoPuerta)pPuerta.GetInfoEspecial();
                if (pInfo != null)
                    bPuertaAbierta = !pInfo.EstaCandada() && !pInfo.EstaSellada() && !pInfo.EstaBloqueado() && !pInfo.EstaCerradaConLLave() && !pInfo.SoloPasanCanijos() && !pInfo.EstaInutilizada();
            }
        }

        return bPuertaAbierta;
    }

    /// <summary>
    /// Same selection-wide entry test as CompruebaPodemosUsarPuerta. Here invulnerability or a
    /// sector door that is neither padlocked, blocked, forcible nor electrified counts as usable.
    /// </summary>
    private bool CompruebaPodemosUsarPuertaSector(CBicho pPuerta, CLinkedListPtr<CBicho> pListaBichosSel)
    {
        bool bPuertaAbierta = false;
        bool bElModoDeEntraEsValido = true;

        m_CBicho_Iter.Set(pListaBichosSel);
        while (!m_CBicho_Iter.IsAtEnd && bElModoDeEntraEsValido)
        {
            if (!Misc.CompruebaElModoAlEntrarEsValido(pPuerta, m_CBicho_Iter))
                bElModoDeEntraEsValido = false;

            m_CBicho_Iter++;
        }
        m_CBicho_Iter.End();

        if (bElModoDeEntraEsValido)
        {
            if (Globals.g_pJuego.IsInvulnerable() || Globals.g_pJuego.IsInvulnerableProtas())
                bPuertaAbierta = true;
            else
            {
                TInfoPuertaSector pInfo = (TInfoPuertaSector)pPuerta.GetInfoEspecial();
                if (pInfo != null)
                    bPuertaAbierta = !pInfo.EstaCandada() && !pInfo.EstaBloqueada() && !pInfo.EsForzable() && !pInfo.EstaElectrificada();
            }
        }


        return bPuertaAbierta;
    }

    /// <summary>
    /// Boards the selection into pVehiculo within its free seats, computed as GetMaxPasajeros minus
    /// GetNumPasajeros. If everyone fits, everyone boards. Otherwise units that can drive it board
    /// first, up to the free seats, and non-drivers fill any seats left. Example: 3 free seats, 5
    /// selected, 1 driver: the driver boards, then the first 2 non-drivers do.
    /// </summary>
    private void MandaOrdenEntrarEnVehiculoOrdenadamente(CBicho pVehiculo, CLinkedListPtr<CBicho> pListaBichosSel, bool _bCorriendo)
    {
        m_CBicho_Iter.Set(pListaBichosSel);
        CLinkedListPtr<CBicho> pListaBichosConducen = null;

        CHabitaculo pHabitaculo = pVehiculo.GetHabitaculo();

        // The iterator was already Set on the selection above, so this loop walks it from the
        // start.
        if (pListaBichosSel.Cuenta() <= pHabitaculo.GetMaxPasajeros() - pHabitaculo.GetNumPasajeros())
        {
            TOrdenUsuario Orden = new TOrdenUsuario();
            Orden.RellenaValoresPorDefecto();
            Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_MONTA_VEHICULO;
            Orden.m_Modo = _bCorriendo ? TOrdenUsuario.Modo.Val.CORRE : TOrdenUsuario.Modo.Val.ANDA;
            Orden.u.pBicho = pVehiculo;

            while (!m_CBicho_Iter.IsAtEnd)
            {
                CBicho pBicho = m_CBicho_Iter;

                Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple().MandaOrdenABichoSeleccionado(Orden, pBicho);

                m_CBicho_Iter++;
            }
            m_CBicho_Iter.End();
            return;
        }

        // A temporary list of units holding both the 2147483648u driving bit and the vehicle's
        // conducible flags.
        pListaBichosConducen = new CLinkedListPtr<CBicho>();
        pListaBichosConducen.Init();

        while (!m_CBicho_Iter.IsAtEnd)
        {
            CBicho pBicho = m_CBicho_Iter;

            if (pBicho.GetFlagsPuedeConducir().IsSet(2147483648u) && pBicho.GetFlagsPuedeConducir().IsSet(pVehiculo.GetFlagsConducible().GetVal()))
            {
                pListaBichosConducen.Inserta(pBicho);
            }

            m_CBicho_Iter++;
        }
        m_CBicho_Iter.End();

        // With at least as many drivers as free seats, only drivers board, in list order, and the
        // loop stops once the seats are filled.
        if (pListaBichosConducen.Cuenta() >= pHabitaculo.GetMaxPasajeros() - pHabitaculo.GetNumPasajeros())
        {
            uint uNumConducen = 0;

            TOrdenUsuario Orden = new TOrdenUsuario();
            m_CBicho_Iter.Set(pListaBichosConducen);
            bool bSalirWhile = false;

            Orden.RellenaValoresPorDefecto();
            Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_MONTA_VEHICULO;
            Orden.m_Modo = _bCorriendo ? TOrdenUsuario.Modo.Val.CORRE : TOrdenUsuario.Modo.Val.ANDA;
            Orden.u.pBicho = pVehiculo;

            while (!m_CBicho_Iter.IsAtEnd && !bSalirWhile)
            {
                CBicho pBicho = m_CBicho_Iter;

                if (uNumConducen < pHabitaculo.GetMaxPasajeros() - pHabitaculo.GetNumPasajeros())
                {
                    Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple().MandaOrdenABichoSeleccionado(Orden, pBicho);
                    uNumConducen++;
                }
                else
                {
                    bSalirWhile = true;
                }
                m_CBicho_Iter++;
            }
            m_CBicho_Iter.End();
        }
        else
        {
            // Seats left after every driver boards. Only that many non-drivers are ordered in the
            // second pass.
            int iNumMontar = (int)(pHabitaculo.GetMaxPasajeros() - pHabitaculo.GetNumPasajeros() - pListaBichosConducen.Cuenta());

            TOrdenUsuario Orden = new TOrdenUsuario();
            m_CBicho_Iter.Set(pListaBichosConducen);
            bool bSalirWhile = false;
            int iNumActual = 0;

            Orden.RellenaValoresPorDefecto();
            Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_MONTA_VEHICULO;
            Orden.m_Modo = _bCorriendo ? TOrdenUsuario.Modo.Val.CORRE : TOrdenUsuario.Modo.Val.ANDA;
            Orden.u.pBicho = pVehiculo;

            while (!m_CBicho_Iter.IsAtEnd)
            {
                CBicho pBicho = m_CBicho_Iter;

                Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple().MandaOrdenABichoSeleccionado(Orden, pBicho);

                m_CBicho_Iter++;
            }
            m_CBicho_Iter.End();

            m_CBicho_Iter.Set(pListaBichosSel);

            // Second pass over the full selection to fill the remaining seats; it sends orders
            // only to units left out of the driver list, so no unit is ordered twice.
            while (!m_CBicho_Iter.IsAtEnd && !bSalirWhile)
            {
                CBicho pBichoAuxLista = m_CBicho_Iter;

                if (iNumActual < iNumMontar)
                {
                    // The same driving test that built the driver list, negated, so drivers
                    // already ordered are skipped.
                    if (!(pBichoAuxLista.GetFlagsPuedeConducir().IsSet(2147483648u) && pBichoAuxLista.GetFlagsPuedeConducir().IsSet(pVehiculo.GetFlagsConducible().GetVal())))
                    {
                        Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple().MandaOrdenABichoSeleccionado(Orden, pBichoAuxLista);
                        iNumActual++;
                    }
                }
                else
                {
                    bSalirWhile = true;
                }
                m_CBicho_Iter++;
            }
            m_CBicho_Iter.End();
        }

        // Empties the temporary driver list. It is non-null only when the whole selection did not
        // fit.
        if (pListaBichosConducen != null)
        {
            m_CBicho_Iter.Set(pListaBichosConducen);
            while (!m_CBicho_Iter.IsAtEnd)
            {
                m_CBicho_Iter.BorraAct();
                m_CBicho_Iter++;
            }
            m_CBicho_Iter.End();
            pListaBichosConducen = null;
        }
    }

    /// <summary>
    /// Sends one hide order to units while places remain, counting down the free places.
    /// Eligibility repeats the hiding-place rules in CompruebaBichoEsUsable: the EsParaCanijos and
    /// 1024u check, then the 262144u exclusion. Missing hiding info gives zero places, so no order
    /// is sent.
    /// </summary>
    private void MandaVerboEsconderse(CBicho pEscondite, CLinkedListPtr<CBicho> pListaBichosManejables, bool _bCorriendo)
    {
        m_CBicho_Iter.Set(pListaBichosManejables);
        TInfoEscondite pInfoEscondite = (TInfoEscondite)pEscondite.GetInfoEspecial();
        int iPlazasLibres = pInfoEscondite != null ? (int)pInfoEscondite.GetNumSitiosLibres() : 0;

        // One shared order with the hiding place as target goes to every eligible unit.
        TOrdenUsuario Orden = new TOrdenUsuario();

        Orden.RellenaValoresPorDefecto();
        Orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ESCONDETE;
        Orden.m_Modo = _bCorriendo ? TOrdenUsuario.Modo.Val.CORRE : TOrdenUsuario.Modo.Val.ANDA;
        Orden.u.pBicho = pEscondite;

        while (!m_CBicho_Iter.IsAtEnd && iPlazasLibres != 0)
        {
            CBicho pBicho = m_CBicho_Iter;
            TInfoAliado pInfoAliado = pBicho.GetInfoAliado();
            if (pInfoAliado != null)
            {
                if (!pInfoEscondite.EsParaCanijos() || pBicho.GetFlags().IsSet(1024u))
                {
                    if (!pInfoAliado.FlagsGenerales.IsSet(262144u))
                    {
                        Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple().MandaOrdenABichoSeleccionado(Orden, pBicho);
                        iPlazasLibres--;
                    }
                }
            }

            m_CBicho_Iter++;
        }
        m_CBicho_Iter.End();
    }

    /// <summary>
    /// A unit inside a vehicle accepts only V_VETE_A_PUNTO. A unit on foot accepts any verb.
    /// </summary>
    private bool OrdenValidaEstandoEnVehiculo(CBicho pBicho, TOrdenUsuario.Verbo.Val Verbo)
    {
        bool bValido = false;
        
        if ( pBicho.GetBichoHabitaculoEnElQueEsta() != null)
        {
            if (Verbo == TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO)
                bValido = true;
        }
        else
        {
            bValido = true;
        }

        return bValido;
    }


}
