
/// <summary>
/// Condition classes that are each configured from a CMsb key block in InitDerivada and evaluated
/// each run in RunDerivada, which reports its verdict through SetCumpliendoseSegunDerivada. Every
/// Serialise resets fields with BorraVars when reading, lets the base class go first, and then
/// moves its own fields in a fixed order only while IsOk holds, so the write and read orders must
/// stay identical. Event-driven conditions collect events in RecibeEventoDerivada between runs and
/// clear their "received now" flags at the end of RunDerivada. Some conditions resolve names or
/// tokens late, in AntesPrimerRun or PostCargaBichos, and TBichoMasToken pairs a saved token with
/// the CBicho it resolves to.
/// </summary>
public class CCondBichoMuerto : CCondBicho
{
    /// <summary>
    /// Reads AMORDAZADO_ES_MUERTO only when the base init returned 0; a nonzero base result is
    /// passed back unchanged and the flag keeps its cleared value.
    /// </summary>
    protected override int InitDerivada(CMsb Par)
    {
        int iRes = base.InitDerivada(Par);
        if (iRes == 0)
        {
            BorraVars();
            m_bAmordazadoEsMuerto = Par.FindKeyedBool("AMORDAZADO_ES_MUERTO", false);
        }
        return iRes;
    }

    /// <summary>
    /// Resetting before a read means fields that the IsOk gate skips keep their defaults instead of
    /// stale values; the result is 0 whatever the base returns.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        if (IsOk())
            m_bAmordazadoEsMuerto = _pRW.savType(m_bAmordazadoEsMuerto);

        return 0;
    }

    /// <summary>
    /// When no creature is bound, no verdict is set, so the previous state is kept.
    /// </summary>
    protected override void RunDerivada()
    {
        if (m_pBicho != null)
        {
            // Being gagged counts as dead only when the script asked for it; a dead creature
            // always satisfies the condition.
            if (m_pBicho.EstaMuerto() ||
                (m_bAmordazadoEsMuerto && m_pBicho.EstaAmordazado()))
            {
                SetCumpliendoseSegunDerivada(true);
                return;
            }

            SetCumpliendoseSegunDerivada(false);
        }
    }

    void BorraVars()
    {
        m_bAmordazadoEsMuerto = false;
    }

    void LiberaVars()
    {

    }

    /// <summary>
    /// Set from AMORDAZADO_ES_MUERTO; false means only real death satisfies the condition.
    /// </summary>
    bool m_bAmordazadoEsMuerto;

};

/// <summary>
/// Holds while enough creatures of a named list are dead, counted either as an absolute number or
/// as a percentage of the list size.
/// </summary>
public class CCondBichosMuertos : CCondicion
{
    protected override int InitDerivada(CMsb Par)
    {
        int nErr = 0;
        BorraVars();

        if (nErr == 0)
        {
            // A missing or unknown list name yields the invalid id and fails the init with 1.
            string szBichos = Par.FindKeyedStr("BICHOS", "");
            m_uIdLista = Globals.g_pMundo.GetIntendencia().GetListasBichos().GetIdLista(szBichos);

            if (m_uIdLista == ID_FLAG_INTENDENCIA_INVALIDO)
                nErr = 1;
        }

        if (nErr == 0)
        {
            // The -1 defaults mark a key as absent; the four checks cover every combination: both
            // given is an error, neither means 100 percent, and otherwise the given one is used.
            // Example: CANTIDAD 3 alone sets m_uCantidad 3 and count mode.
            int nCantidad = Par.FindKeyedInt("CANTIDAD", -1);
            float nPorcentaje = Par.FindKeyedFloat("PORCENTAJE", -1);
            if (nCantidad >= 0 && nPorcentaje >= 0.0f)
                nErr = 1;

            if (nCantidad < 0 && nPorcentaje < 0.0f)
            {
                m_fPorcentaje = 100.0f;
                m_bEsPorcentaje = true;
            }

            if (nCantidad >= 0 && nPorcentaje < 0.0f)
            {
                m_uCantidad = (uint)nCantidad;
                m_bEsPorcentaje = false;
            }

            if (nCantidad < 0 && nPorcentaje >= 0.0f)
            {
                m_fPorcentaje = nPorcentaje;
                m_bEsPorcentaje = true;
            }
        }

        // Read only after the list and amount parsed without error.
        if (nErr == 0)
            m_bIncapacitadosSonMuertos = Par.FindKeyedBool("INCAPACITADOS_SON_MUERTOS", false);

        return nErr;
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_uIdLista = _pRW.savType(m_uIdLista);
            m_uCantidad = _pRW.savType(m_uCantidad);
            m_fPorcentaje = _pRW.savType(m_fPorcentaje);
            m_bEsPorcentaje = _pRW.savType(m_bEsPorcentaje);

            m_bIncapacitadosSonMuertos = _pRW.savType(m_bIncapacitadosSonMuertos);
        }

        return 0;
    }

    protected override void RunDerivada()
    {
        // An invalid list id leaves the verdict untouched.
        if (m_uIdLista != ID_FLAG_INTENDENCIA_INVALIDO)
        {
            CListaBichos pLista = Globals.g_pMundo.GetIntendencia().GetListasBichos().GetLista(m_uIdLista);

            // The flag decides whether incapacitated creatures are counted as dead.
            uint uCantMuertos = pLista.GetCantBichosMuertos(m_bIncapacitadosSonMuertos);

            uint uCantObjetivo;
            if (m_bEsPorcentaje)
            {
                // The exact 100 case uses the list size directly; other percentages are truncated
                // by the cast, so 10 creatures at 25 percent give 2.5 and a target of 2.
                if (m_fPorcentaje == 100)
                    uCantObjetivo = pLista.GetListaBichos().Cuenta();
                else
                    uCantObjetivo = (uint)(pLista.GetListaBichos().Cuenta() * (m_fPorcentaje / 100.0f));
            }
            else
                uCantObjetivo = m_uCantidad;

            // A target of 0, from CANTIDAD 0 or PORCENTAJE 0, is met even with no dead creatures.
            SetCumpliendoseSegunDerivada(uCantMuertos >= uCantObjetivo);
        }
    }

    void BorraVars()
    {
        // The invalid id makes RunDerivada skip evaluation until init or a load supplies a valid
        // list.
        m_uIdLista = ID_FLAG_INTENDENCIA_INVALIDO;
        m_uCantidad = 0;
        m_fPorcentaje = 0;
        m_bIncapacitadosSonMuertos = false;
    }

    void LiberaVars()
    {

    }


    uint m_uIdLista;
    uint m_uCantidad;
    float m_fPorcentaje;
    bool m_bEsPorcentaje;
    bool m_bIncapacitadosSonMuertos;

};

/// <summary>
/// Holds while the living members of a named script group drop to at most a given number.
/// </summary>
public class CCondBichosVivosGS : CCondicion
{
    // Importante: esta condicion difiere del concepto de muertos, en tanto que los nuevos soldados
    // apareceran para recuperar la cantidad que esta condicion indica necesaria

    protected override int InitDerivada(CMsb Par)
    {
        int nErr = 0;
        BorraVars();

        // GRUPO_SCRIPT is mandatory; the _OBL lookup sets nErr through the reference when it is
        // missing, which stops the following reads.
        if (nErr == 0)
            m_szNombreGrupoScript = Par.FindKeyedStr_OBL("GRUPO_SCRIPT", ref nErr);

        // CANTIDAD defaults to 0, so by default the condition needs every member gone; a negative
        // value is cast to a very large unsigned number.
        if (nErr == 0)
            m_uCantidad = (uint)Par.FindKeyedInt("CANTIDAD", 0);

        if (nErr == 0)
            m_bAmordazadosSonMuertos = Par.FindKeyedBool("AMORDAZADOS_SON_MUERTOS", false);

        return nErr;
    }

    /// <summary>
    /// The group name is turned into an index only here, so before the first run the index stays
    /// invalid and RunDerivada does nothing.
    /// </summary>
    public override void AntesPrimerRun()
    {
        Globals.g_pMundo.GetGestorGruposScript().GetGrupoByName(m_szNombreGrupoScript, ref m_nGrupoScript);
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        if (IsOk())
        {
            // Only the resolved index is saved, not the name.
            m_nGrupoScript = _pRW.savType(m_nGrupoScript);
            m_uCantidad = _pRW.savType(m_uCantidad);
            m_bAmordazadosSonMuertos = _pRW.savType(m_bAmordazadosSonMuertos);
        }

        return 0;
    }

    protected override void RunDerivada()
    {
        if (m_nGrupoScript != ID_FLAG_INTENDENCIA_INVALIDO)
        {
            CGrupoScript pGrupoScript = Globals.g_pMundo.GetGestorGruposScript().GetGrupoByIndice(m_nGrupoScript);

            bool bCumplido;
            // With AMORDAZADOS_SON_MUERTOS, gagged members are left out of the count. Example: 5
            // living members with 2 gagged and CANTIDAD 3 give 5 <= 3 false without the flag and 3
            // <= 3 true with it.
            if (!m_bAmordazadosSonMuertos)
                bCumplido = (pGrupoScript.GetListaMiembros().GetCantMiembrosVivos() <= m_uCantidad);
            else
                bCumplido = (pGrupoScript.GetListaMiembros().GetCantMiembrosVivosSinAmordazar() <= m_uCantidad);

            SetCumpliendoseSegunDerivada(bCumplido);
        }
    }

    void BorraVars()
    {
        m_nGrupoScript = ID_FLAG_INTENDENCIA_INVALIDO;
        m_szNombreGrupoScript = "";
        m_uCantidad = 0;
        m_bAmordazadosSonMuertos = false;
    }

    void LiberaVars()
    {

    }


    uint m_nGrupoScript;
    uint m_uCantidad;
    string m_szNombreGrupoScript;

    bool m_bAmordazadosSonMuertos;
};

/// <summary>
/// Holds while the bound creature is inside a named zone.
/// </summary>
public class CCondBichoEnZona: CCondBicho
{
    /// <summary>
    /// Zone number resolved from the ZONA name; -1 means not found.
    /// </summary>
    int m_nZona;

    protected override int InitDerivada(CMsb pMsb)
    {
        int nErr = 0;
        base.InitDerivada(pMsb);
        BorraVars();

        string szZona = "";
        if (nErr == 0)
        {
            // A missing ZONA key fails the init, and the lookup below then runs with an empty
            // name.
            CMsb pMsb2 = pMsb.FindKey("ZONA");
            szZona = pMsb2 != null ? pMsb2.GetStr() : "";

            if (pMsb2 == null)
                nErr = 1;
        }

        // The lookup runs whatever nErr is, and a -1 result also fails the init.
        m_nZona = Globals.g_pMundo.GetIntendencia().GetZonas().GetNumZona(szZona, true);

        if (m_nZona == -1)
            nErr = 1;

        return nErr;
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_nZona = _pRW.savType(m_nZona);
        }

        return 0;
    }

    protected override void RunDerivada()
    {
        // The zone number is cast to uint for the lookup; InitDerivada has already rejected -1.
        if (Globals.g_pMundo.GetIntendencia().GetZonas().EstaBichoEnZona(m_pBicho, (uint)m_nZona))
        {
            SetCumpliendoseSegunDerivada(true);
            return;
        }

        SetCumpliendoseSegunDerivada(false);
    }

    void BorraVars()
    {
        m_nZona = 0;
    }

    void LiberaVars()
    {

    }
};

/// <summary>
/// Holds when all or any members of a named creature list, optionally only living ones, are inside
/// a named zone.
/// </summary>
public class CCondBichosEnZona: CCondicion
{
    protected override int InitDerivada(CMsb Par)
    {
        int nErr = 0;
        BorraVars();

        if (nErr == 0)
        {
            // Traigo la lista

            string szBichos = Par.FindKeyedStr("BICHOS", "");
            m_uIdLista = Globals.g_pMundo.GetIntendencia().GetListasBichos().GetIdLista(szBichos);

            if (m_uIdLista == ID_FLAG_INTENDENCIA_INVALIDO)
                nErr = 1;
        }

        if (nErr == 0)
        {
            // The zone is resolved only after the list, and -1 marks an unknown name.
            string szZona = Par.FindKeyedStr("ZONA", "");
            m_uZona = Globals.g_pMundo.GetIntendencia().GetZonas().GetNumZona(szZona, true);

            if (m_uZona == -1)
                nErr = 1;
        }

        // SOLO_VIVOS defaults to false and NECESARIO_TODOS to true, matching BorraVars.
        if (nErr == 0)
            m_bSoloVivos = Par.FindKeyedBool("SOLO_VIVOS", false);

        if (nErr == 0)
            m_bNecesarioTodos = Par.FindKeyedBool("NECESARIO_TODOS", true);

        return nErr;
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_uIdLista = _pRW.savType(m_uIdLista);
            m_uZona = _pRW.savType(m_uZona);
            m_bSoloVivos = _pRW.savType(m_bSoloVivos);
            m_bNecesarioTodos = _pRW.savType(m_bNecesarioTodos);
        }

        return 0;
    }

    protected override void RunDerivada()
    {
        // The verdict is left unchanged until both the list and the zone are valid.
        if (m_uIdLista != ID_FLAG_INTENDENCIA_INVALIDO &&
            m_uZona != -1)
        {
            bool bAux = false;
            // With NECESARIO_TODOS every member must be in the zone, living only or all; otherwise
            // one member is enough, and the living-only flag goes to that call.
            if (m_bNecesarioTodos)
            {
                if (m_bSoloVivos)
                    bAux = Globals.g_pMundo.GetIntendencia().GetListasBichos().GetLista(m_uIdLista).EstanTodosLosVivosEnLaZonaInt((uint)m_uZona);
                else
                    bAux = Globals.g_pMundo.GetIntendencia().GetListasBichos().GetLista(m_uIdLista).EstanTodosEnLaZonaInt((uint)m_uZona);
            }
            if (!m_bNecesarioTodos)
                bAux = Globals.g_pMundo.GetIntendencia().GetListasBichos().GetLista(m_uIdLista).EstaAlgunoEnLaZonaInt((uint)m_uZona, m_bSoloVivos);

            SetCumpliendoseSegunDerivada(bAux);
        }
    }

    void BorraVars()
    {
        m_uIdLista = ID_FLAG_INTENDENCIA_INVALIDO;
        // -1 is the no-zone marker tested by RunDerivada, so this field is a signed int.
        m_uZona = -1;
        m_bSoloVivos = false;
        m_bNecesarioTodos = true;
    }

    void LiberaVars()
    {

    }

    uint m_uIdLista;
    int m_uZona;
    bool m_bSoloVivos;
    bool m_bNecesarioTodos;
};

/// <summary>
/// Holds while a named flag has the value the script asks for.
/// </summary>
public class CCondFlagIntendencia : CCondicion
{
    protected override int InitDerivada(CMsb Par)
    {
        int nErr = 0;
        BorraVars();

        string szFlag = Par.FindKeyedStr("NOMBREFLAG", "");

        // An unknown flag name yields the invalid id and init returns 1; VALORQUEMEACTIVA is still
        // read.
        m_uIdFlag = Globals.g_pMundo.GetIntendencia().GetFlags().GetIdByNombre(szFlag);
        m_bValorQueMeActiva = Par.FindKeyedBool("VALORQUEMEACTIVA", true);

        if (m_uIdFlag == ID_FLAG_INTENDENCIA_INVALIDO)
            nErr = 1;

        return nErr;
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_uIdFlag = _pRW.savType(m_uIdFlag);
            m_bValorQueMeActiva = _pRW.savType(m_bValorQueMeActiva);
        }

        return 0;
    }

    protected override void RunDerivada()
    {
        bool bVal = Globals.g_pMundo.GetIntendencia().GetFlags().IsTrue(m_uIdFlag);
        // With VALORQUEMEACTIVA false, the condition holds while the flag is false.
        if (m_bValorQueMeActiva == bVal)
        {
            SetCumpliendoseSegunDerivada(true);
            return;
        }

        SetCumpliendoseSegunDerivada(false);
    }

    void BorraVars()
    {
        m_uIdFlag = 0;
        m_bValorQueMeActiva = true;
    }

    void LiberaVars()
    {

    }

    uint m_uIdFlag;
    bool m_bValorQueMeActiva;
};

/// <summary>
/// Holds while there is a line of sight between two positions read from the script.
/// </summary>
public class CCondLineaVisibilidad : CCondicion
{
    protected override int InitDerivada(CMsb Par)
    {
        int nErr = 0;
        BorraVars();

        // The scenario named by ESC is passed to both position parsers.
        string sEscenario = Par.FindKeyedStr("ESC", "");
        uint uEscenario = (uint)Globals.g_pMundo.GetGestorEscenarios().GetEscenario(sEscenario);

        // POS2 is parsed only after POS1 succeeded, and each parser's error code becomes the init
        // result.
        if (nErr == 0)
            nErr = TDescriptorPosicion.Init_DPos_SoloXYZ(Par.FindKey("POS1"), m_Pos1, "CondLineaVisibilidad_p1", uEscenario, true);

        if (nErr == 0)
            nErr = TDescriptorPosicion.Init_DPos_SoloXYZ(Par.FindKey("POS2"), m_Pos2, "CondLineaVisibilidad_p2", uEscenario, true);

        return nErr;
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_Pos1.Serialise(_pRW);
            m_Pos2.Serialise(_pRW);
        }

        return 0;
    }

    protected override void RunDerivada()
    {
        // The whole first descriptor is passed but only the point of the second one.
        bool bHayVision = TestVisibilidad.TestVisibilidadPosicion(m_Pos1, m_Pos2.Posicion, null, null);
        SetCumpliendoseSegunDerivada(bHayVision);
    }

    void BorraVars()
    {
        m_Pos1.DP_NULL();
        m_Pos2.DP_NULL();
    }

    void LiberaVars()
    {

    }

    TDescriptorPosicion m_Pos1 = new TDescriptorPosicion();
    TDescriptorPosicion m_Pos2 = new TDescriptorPosicion();
};

/// <summary>
/// Holds while a named zone contains soldiers of one side.
/// </summary>
public class CCondZonaConSoldados : CCondicion
{
    protected override int InitDerivada(CMsb Par)
    {
        int nErr = 0;
        BorraVars();

        string szZona = Par.FindKeyedStr("ZONA", "");
        m_nZona = Globals.g_pMundo.GetIntendencia().GetZonas().GetNumZona(szZona, true);

        if (m_nZona == -1)
            nErr = 1;

        // BANDO is optional and matched without case; ALEMANES selects the German side, while
        // ALIADOS, any other text or no key keep the allied default from BorraVars.
        CMsb pBando = Par.FindKey("BANDO");
        if (pBando != null)
        {
            string szBando = pBando.GetStr();

            if (Base.EqualStringNoCase(szBando, "ALEMANES"))
                m_bAlemanes = true;

            if (Base.EqualStringNoCase(szBando, "ALIADOS"))
                m_bAlemanes = false;
        }

        return nErr;
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_nZona = _pRW.savType(m_nZona);
            m_bAlemanes = _pRW.savType(m_bAlemanes);
        }

        return 0;
    }

    protected override void RunDerivada()
    {
        bool bOk = false;
        if (m_bAlemanes)
            bOk = Globals.g_pMundo.GetIntendencia().GetZonas().TieneAlemanesLaZona((uint)m_nZona);
        else
            bOk = Globals.g_pMundo.GetIntendencia().GetZonas().TieneAliadosLaZona((uint)m_nZona);

        if (bOk)
        {
            SetCumpliendoseSegunDerivada(true);
            return;
        }

        SetCumpliendoseSegunDerivada(false);
    }

    void BorraVars()
    {
        m_nZona = 0;
        m_bAlemanes = false;
    }

    void LiberaVars()
    {

    }

    int m_nZona;
    bool m_bAlemanes;
};

/// <summary>
/// Holds when an event has arrived at least NUM_MINIMO times, either latched true or only on runs
/// where the event just arrived.
/// </summary>
public class CCondEvento : CCondicion
{
    protected override int InitDerivada(CMsb Par)
    {
        int nErr = 0;
        BorraVars();

        string szEvento = Par.FindKeyedStr("EVENTO", "");
        // The event name is converted with Base.Str2Fli into the id compared in
        // RecibeEventoDerivada.
        m_uEvento = Base.Str2Fli(szEvento);

        string szCuandoComprobar = Par.FindKeyedStr("CUANDOCOMPROBAR", "");
        // Any value other than SIEMPRE, including no key, calls SetBloqueaTrue, which selects the
        // latched branch tested in RunDerivada.
        if (!Base.EqualStringNoCase(szCuandoComprobar, "SIEMPRE"))
            SetBloqueaTrue();

        // VARCONT optionally names a variable that receives the running count of received events.
        CMsb pMsb = Par.FindKey("VARCONT");
        if (pMsb != null)
        {
            szEvento = pMsb.GetStr();
            m_uIndVarCont = Globals.g_pMundo.GetIntendencia().GetVariables().GetIndice(szEvento, true);
            Globals.g_pMundo.GetIntendencia().GetVariables().GetTipo(m_uIndVarCont);
        }

        // NUM_MINIMO defaults to 1 and 0 fails the init.
        m_uNumMinimo = (uint)Par.FindKeyedInt("NUM_MINIMO", 1);
        if (m_uNumMinimo < 1)
            nErr = 1;

        return nErr;
    }

    /// <summary>
    /// Each matching event sets the flag for this run, increments the count and writes the count
    /// into the counter variable; _param is ignored.
    /// </summary>
    protected override void RecibeEventoDerivada(uint _ev, uint _param)
    {
        if (_ev == m_uEvento)
        {
            m_bEventoRecibidoAhora = true;
            m_uNumVecesRecibido++;

            Globals.g_pMundo.GetIntendencia().GetVariables().SetVarInt(m_uIndVarCont, (int)m_uNumVecesRecibido);
        }
    }

    protected override bool HayQueComprobarEventos()
    {
        // Always true, so this condition takes part in event checking.
        return true;
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_uEvento = _pRW.savType(m_uEvento);
            m_bEventoRecibidoAhora = _pRW.savType(m_bEventoRecibidoAhora);
            m_uIndVarCont = _pRW.savType(m_uIndVarCont);
            m_uNumMinimo = _pRW.savType(m_uNumMinimo);
            m_uNumVecesRecibido = _pRW.savType(m_uNumVecesRecibido);
        }

        return 0;
    }

    protected override void RunDerivada()
    {
        // The count must reach the minimum, and then either the latched state or an event received
        // since the last run decides. Example: NUM_MINIMO 3 and the third event arriving make it
        // true on that run; without the latch the next run with no event gives false.
        if (m_uNumVecesRecibido >= m_uNumMinimo &&
            (EstaTrueBloqueado() ||
            (!EstaTrueBloqueado() && m_bEventoRecibidoAhora)))
        {
            SetCumpliendoseSegunDerivada(true);
        }
        else
        {
            SetCumpliendoseSegunDerivada(false);
        }

        // Cleared after every run so that one event counts for a single run only.
        m_bEventoRecibidoAhora = false;
    }

    void BorraVars()
    {
        m_uEvento = 0;
        m_bEventoRecibidoAhora = false;
        m_uNumMinimo = 1;
        m_uNumVecesRecibido = 0;

        // The invalid index marks that no counter variable was set up.
        m_uIndVarCont = ID_FLAG_INTENDENCIA_INVALIDO;
    }

    void LiberaVars()
    {

    }

    uint m_uEvento;
    bool m_bEventoRecibidoAhora;

    uint m_uIndVarCont;
    uint m_uNumMinimo;
    uint m_uNumVecesRecibido;
};

/// <summary>
/// Holds on a run where an event from a list arrived, requiring either any listed event or that all
/// of them have arrived at some point.
/// </summary>
public class CCondListaEventos: CCondicion
{
    protected override int InitDerivada(CMsb Par)
    {
        int nErr = 0;
        BorraVars();

        // A missing EVENTOS key fails the init.
        CMsb pMsb = Par.FindKey("EVENTOS");
        if (pMsb == null)
            nErr = 1;

        if (nErr == 0)
        {
            // One slot per indexed child of EVENTOS; both arrays share this size and index.
            m_uCantEventos = (uint)pMsb.GetNumIndexed();

            m_pauEventos = new uint[m_uCantEventos];
            m_pabRecibidos = new bool[m_uCantEventos];

            for (uint i = 0; i < m_uCantEventos; i++)
            {
                string szEvento = pMsb.GetByIndex((int)i).GetStr();
                m_pauEventos[i] = Base.Str2Fli(szEvento);
                m_pabRecibidos[i] = false;
            }
        }

        // Read even when EVENTOS was missing.
        m_bNecesariosTodosParaTrue = Par.FindKeyedBool("NECESARIOS_TODOS", false);

        return nErr;
    }

    /// <summary>
    /// Acts only while the condition is ok and clears m_bOk before the base End, so a second call
    /// does nothing.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;

            base.End();
        }
    }

    /// <summary>
    /// The loop does not stop at a match, so an event listed twice marks both slots; marks stay set
    /// until BorraVars runs.
    /// </summary>
    protected override void RecibeEventoDerivada(uint _ev, uint _param)
    {
        for (uint i = 0; i < m_uCantEventos; i++)
        {
            if (m_pauEventos[i] == _ev)
            {
                m_pabRecibidos[i] = true;
                m_bRecibidoEventoAhora = true;
            }
        }
    }

    protected override bool HayQueComprobarEventos()
    {
        return true;
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_uCantEventos = _pRW.savType(m_uCantEventos);
            m_bRecibidoEventoAhora = _pRW.savType(m_bRecibidoEventoAhora);
            m_bNecesariosTodosParaTrue = _pRW.savType(m_bNecesariosTodosParaTrue);

            // The arrays follow the count and flags in the saved stream.
            m_pauEventos = _pRW.savStandardSerialise(m_pauEventos);
            m_pabRecibidos = _pRW.savStandardSerialise(m_pabRecibidos);
        }

        return 0;
    }

    protected override void RunDerivada()
    {
        bool bCumpliendose = false;
        // Nothing can hold on a run without a new matching event, even if every event was already
        // seen.
        if (m_bRecibidoEventoAhora)
        {
            if (!m_bNecesariosTodosParaTrue)
            {
                bCumpliendose = true;
            }
            else
            {
                bCumpliendose = true;
                // The loop stops at the first event not yet received. Example: with A and B
                // listed, A on one run gives false, and B on a later run gives true because A's
                // mark persisted.
                for (uint i = 0; i < m_uCantEventos && bCumpliendose; i++)
                {
                    bCumpliendose = m_pabRecibidos[i];
                }
            }
        }

        SetCumpliendoseSegunDerivada(bCumpliendose);

        // Cleared so that the next run needs a fresh event.
        m_bRecibidoEventoAhora = false;
    }

    void BorraVars()
    {
        m_bNecesariosTodosParaTrue = false;
        m_bRecibidoEventoAhora = false;
        m_uCantEventos = 0;
        m_pauEventos = null;
        m_pabRecibidos = null;
    }

    void LiberaVars()
    {
        m_pauEventos = null;
        m_pabRecibidos = null;
    }

    uint[] m_pauEventos;
    bool[] m_pabRecibidos;
    uint m_uCantEventos;
    bool m_bRecibidoEventoAhora;

    bool m_bNecesariosTodosParaTrue;
};

public class CCondInfoJug: CCondicion
{
    /// <summary>
    /// States the script can test; EI_DESCONOCIDO marks an unrecognised ESTADO.
    /// </summary>
    const uint EI_CONSEGUIDO = 0;
    const uint EI_NO_CONSEGUIDO = 1;
    const uint EI_VISIBLE = 2;
    const uint EI_DESCONOCIDO = 0xFFFFFFFF;

    protected override int InitDerivada(CMsb Par)
    {
        int nErr = 0;
        BorraVars();

        string szInfoJug = Par.FindKeyedStr("INFOJUG", "");
        // No parse error is reported here; an unknown ESTADO stays EI_DESCONOCIDO and RunDerivada
        // then reports false on every run.
        m_uIndInfo = Globals.g_pMundo.GetIntendencia().GetInfoJug().GetIndInfo(szInfoJug);

        string szEstado = Par.FindKeyedStr("ESTADO", "");
        m_uEstadoInfo = EI_DESCONOCIDO;

        if (Base.EqualStringNoCase(szEstado, "VISIBLE"))
            m_uEstadoInfo = EI_VISIBLE;

        if (Base.EqualStringNoCase(szEstado, "CONSEGUIDO"))
            m_uEstadoInfo = EI_CONSEGUIDO;

        if (Base.EqualStringNoCase(szEstado, "NO_CONSEGUIDO"))
            m_uEstadoInfo = EI_NO_CONSEGUIDO;

        return nErr;
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_uIndInfo = _pRW.savType(m_uIndInfo);
            m_uEstadoInfo = _pRW.savType(m_uEstadoInfo);
        }

        return 0;
    }

    protected override void RunDerivada()
    {
        bool bCond = false;

        // No case handles EI_DESCONOCIDO, so it keeps bCond false.
        switch (m_uEstadoInfo)
        {
            case EI_VISIBLE:
                bCond = Globals.g_pMundo.GetIntendencia().GetInfoJug().IsInfoVisible(m_uIndInfo);
                break;
            case EI_CONSEGUIDO:
                bCond = Globals.g_pMundo.GetIntendencia().GetInfoJug().IsInfoConseguida(m_uIndInfo);
                break;
            case EI_NO_CONSEGUIDO:
                bCond = !Globals.g_pMundo.GetIntendencia().GetInfoJug().IsInfoConseguida(m_uIndInfo);
                break;
        }

        SetCumpliendoseSegunDerivada(bCond);
    }

    void BorraVars()
    {
        m_uIndInfo = ID_FLAG_INTENDENCIA_INVALIDO;
        m_uEstadoInfo = EI_DESCONOCIDO;
    }

    void LiberaVars()
    {

    }

    uint m_uIndInfo;
    uint m_uEstadoInfo;
};

/// <summary>
/// Holds when a creature, or the creatures of a list, contain a creature of a given type, tracked
/// through pick-up and drop notifications.
/// </summary>
public class CCondTipoBichoEnBichos: CCondicion
{
    protected override int InitDerivada(CMsb Par)
    {
        int nErr = 0;
        BorraVars();

        if (nErr == 0)
        {
            string szBichos = Par.FindKeyedStr("BICHOS", "");

            // A non-empty BICHOS selects list mode; otherwise the single creature is named by the
            // BICHO token and resolved later.
            if (szBichos.Length != 0)
            {
                m_bHayListaBichos = true;
                m_uIdLista = Globals.g_pMundo.GetIntendencia().GetListasBichos().GetIdLista(szBichos);

                if (m_uIdLista == ID_FLAG_INTENDENCIA_INVALIDO)
                    nErr = 1;
            }
            else
            {
                m_bHayListaBichos = false;
                m_szTokenBicho = Par.FindKeyedStr("BICHO", "");
            }
        }

        if (nErr == 0)
        {
            string szTipoBicho = Par.FindKeyedStr("TIPO_BICHO", "");
            m_TipoBicho = CBicho.GetTPBFromString(szTipoBicho);
            // TPB_ULTIMO is what an unrecognised type name gives, and it fails the init.
            if (m_TipoBicho == TipoBicho.TPB_ULTIMO)
                nErr = 1;
        }

        if (nErr == 0)
            m_bNecesarioTodos = Par.FindKeyedBool("NECESARIO_TODOS", false);

        return nErr;
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        if (IsOk())
        {
            // The creature reference is not saved; PostCargaBichos rebuilds it from the token.
            m_szTokenBicho = _pRW.savStandardSerialise(m_szTokenBicho);
            m_bHayListaBichos = _pRW.savType(m_bHayListaBichos);
            m_bNecesarioTodos = _pRW.savType(m_bNecesarioTodos);

            // The type goes through a byte, so the enum value must fit in 0 to 255.
            byte uAux = (byte)m_TipoBicho;
            uAux = _pRW.savType(uAux);
            m_TipoBicho = (TipoBicho)uAux;

            // The cached verdict and the re-evaluation flag are saved so a load keeps the same
            // state without evaluating again.
            m_bHayQueReevaluar = _pRW.savType(m_bHayQueReevaluar);
            m_bSeCumple = _pRW.savType(m_bSeCumple);
            m_uIdLista = _pRW.savType(m_uIdLista);
        }

        return 0;
    }

    void BorraVars()
    {
        m_uIdLista = ID_FLAG_INTENDENCIA_INVALIDO;
        m_szTokenBicho = "";
        m_pBicho = null;
        m_bHayListaBichos = false;

        m_TipoBicho = TipoBicho.TPB_ULTIMO;
        m_bNecesarioTodos = false;

        m_bHayQueReevaluar = false;
        m_bSeCumple = false;
    }

    void LiberaVars()
    {

    }

    /// <summary>
    /// Resolves the single creature and computes the first verdict; with no creature and no list,
    /// m_bSeCumple stays false.
    /// </summary>
    public override void AntesPrimerRun()
    {
        if (!m_bHayListaBichos)
            m_pBicho = Globals.g_pMundo.GetBichoPorToken(m_szTokenBicho, true);

        if (m_pBicho != null || m_uIdLista != ID_FLAG_INTENDENCIA_INVALIDO)
            EvaluaSiSeCumple();
    }

    public override void PostCargaBichos()
    {   // Solo es obligatorio cachar el pBicho directo aqui para bichos no de lista (el resto se van resolviendo dinamicamente en los
        // siguientes runs
        if (!m_bHayListaBichos)
            m_pBicho = Globals.g_pMundo.GetBichoPorToken(m_szTokenBicho, true);
    }

    protected override void RunDerivada()
    {
        // The verdict is cached and only recomputed after a notification asked for it.
        if (m_bHayQueReevaluar)
            EvaluaSiSeCumple();

        SetCumpliendoseSegunDerivada(m_bSeCumple);
    }


    override public void NotificaBichoCogido(CBicho pBichoContenido, CBicho pBichoContenedor)
    {
        // Only a pick-up of the wanted type can turn a false verdict true. In single mode the
        // container must be the tracked creature; in list mode, with NECESARIO_TODOS, the whole
        // list must be checked again.
        if (!m_bSeCumple)
        {
            if (m_TipoBicho != TipoBicho.TPB_ULTIMO)
            {
                if (m_TipoBicho == pBichoContenido.GetTipoBicho())
                {
                    if (!m_bHayListaBichos && m_pBicho != null && m_pBicho == pBichoContenedor)
                        m_bSeCumple = true;

                    if (m_bHayListaBichos && m_uIdLista != ID_FLAG_INTENDENCIA_INVALIDO)
                    {   // En este caso nos han notificado un cogida y por tanto se que el bicho contenedor esta ahora en una lista...
                        // pero no quiere decir que sea la que yo maneje..
                        if (Globals.g_pMundo.GetIntendencia().GetListasBichos().GetLista(m_uIdLista).EstaElBicho(pBichoContenedor))
                        {
                            if (!m_bNecesarioTodos)
                                m_bSeCumple = true;
                            else
                                m_bHayQueReevaluar = true;
                        }
                    }
                }
            }
        }
    }

    override public void NotificaBichoSoltado(CBicho pBichoDesContenido, CBicho pBichoContenedor)
    {
        // A drop only schedules a new evaluation rather than clearing the verdict, since another
        // contained creature of the type may still satisfy it.
        if (m_bSeCumple)
        {
            if (m_TipoBicho != TipoBicho.TPB_ULTIMO)
            {
                if (m_TipoBicho == pBichoDesContenido.GetTipoBicho())
                {
                    if (!m_bHayListaBichos && m_pBicho != null && m_pBicho == pBichoContenedor)
                        m_bHayQueReevaluar = true;

                    if (m_bHayListaBichos && m_uIdLista != ID_FLAG_INTENDENCIA_INVALIDO)
                    {   // En este caso nos han notificado una soltada y por tanto se que el bicho contenedor esta ahora en una lista...
                        // pero no quiere decir que sea la que yo maneje..
                        if (Globals.g_pMundo.GetIntendencia().GetListasBichos().GetLista(m_uIdLista).EstaElBicho(pBichoContenedor))
                            m_bHayQueReevaluar = true;
                    }
                }
            }
        }
    }

    void EvaluaSiSeCumple()
    {
        // Starts from false, so a missing creature or an invalid type gives false; the list check
        // receives NECESARIO_TODOS.
        m_bSeCumple = false;

        if (m_TipoBicho != TipoBicho.TPB_ULTIMO)
        {
            if (!m_bHayListaBichos && m_pBicho != null)
                m_bSeCumple = m_pBicho.CompruebaHayAlgunBichoDeTipo(m_TipoBicho);

            if (m_bHayListaBichos && m_uIdLista != ID_FLAG_INTENDENCIA_INVALIDO)
                m_bSeCumple = Globals.g_pMundo.GetIntendencia().GetListasBichos().GetLista(m_uIdLista).ContienenAlgunBichoDeUnTipo(m_TipoBicho, m_bNecesarioTodos);
        }

        m_bHayQueReevaluar = false;
    }

    uint m_uIdLista;
    string m_szTokenBicho;
    CBicho m_pBicho;
    bool m_bHayListaBichos;

    TipoBicho m_TipoBicho;
    bool m_bNecesarioTodos;

    bool m_bHayQueReevaluar;
    bool m_bSeCumple;
};



/// <summary>
/// Holds while the mission has not been aborted; it has no settings of its own.
/// </summary>
public class CCondMisionNoAbortada : CCondicion
{
    protected override int InitDerivada(CMsb Par)
    {
        int nErr = 0;

        return nErr;
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        return 0;
    }

    protected override void RunDerivada()
    {
        bool bCond = !Globals.g_pMundo.GetIntendencia().GetFinalMision().EstaMisionAbortada();
        SetCumpliendoseSegunDerivada(bCond);
    }

    void BorraVars()
    {
    }

    void LiberaVars()
    {

    }
};

/// <summary>
/// Holds when the bound creature contains no creatures and carries no passengers.
/// </summary>
public class CCondBichoVacio: CCondBicho
{
    protected override int InitDerivada(CMsb Par)
    {
        int nErr = 0;
        base.InitDerivada(Par);
        BorraVars();

        return nErr;
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        return 0;
    }

    protected override void RunDerivada()
    {
        bool bCond = false;
        // With no creature bound the verdict is false.
        if (m_pBicho != null)
        {
            CContenedor pContenedor = m_pBicho.GetContenedor();
            CHabitaculo pHabitaculo = m_pBicho.GetHabitaculo();

            // A missing container or cabin counts as empty. Example: an empty container but a
            // cabin with 2 passengers gives false.
            bCond = true;
            if (pContenedor != null && bCond)
                bCond = (pContenedor.GetNumBichos() == 0);

            if (pHabitaculo != null && bCond)
                bCond = (pHabitaculo.GetNumPasajeros() == 0);
        }

        SetCumpliendoseSegunDerivada(bCond);
    }

    void BorraVars()
    {

    }

    void LiberaVars()
    {

    }


};

/// <summary>
/// Pairs a creature token with the creature it resolves to; only the token is saved, so pb must be
/// found again after loading.
/// </summary>
public class TBichoMasToken : ISavRWSerialise
{
    public CBicho pb;
    public string szToken;

    public int Serialise(ISavRW _pRW)
    {
        szToken = _pRW.savStandardSerialise(szToken);
        return 0;
    }

    public TBichoMasToken()
    {
        Init();
    }

    public void Init()
    {
        szToken = "";
        pb = null;
    }

    // return 1->no lo pude encontrar
    public int BuscarPBicho()
    {
        int nErr = 0;
        // The token is looked up again on every call, overwriting pb, which becomes null when
        // nothing matches.
        pb = Globals.g_pMundo.GetBichoPorToken(szToken, true);
        if (pb == null) nErr = 1;
        return nErr;
    }

    /// <summary>
    /// Reports whether pb is incapacitated; pb must have been filled by a successful BuscarPBicho.
    /// </summary>
    public bool EstaCapturado()
    {
        return pb.EstaIncapacitado();
    }

    public bool EstaEnVehiculo(CBicho pVehiculo)
    {
        // Compares references, so it is true only when pb sits in that exact vehicle.
        return (pb.GetBichoHabitaculoEnElQueEsta() == pVehiculo);
    }

    public bool EstaEnZonaIntendencia(uint nZona)
    {
        return Globals.g_pMundo.GetIntendencia().GetZonas().EstaBichoEnZona(pb, nZona);
    }
};
