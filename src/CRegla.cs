/*
 * Evaluates one rule built from three lists: conditions, operations run when the rule holds, and
 * optional operations run when it does not. Init creates each list entry by type name through
 * Int_RegistroCondiciones or Int_RegistroOperaciones and hands it its own parameters. Events and
 * bicho notifications are forwarded to the conditions. Run updates every condition, counts how
 * many hold and combines that count with AND or OR to pick which operation list to execute. An
 * active flag gates all of this; a failed Init clears it, and so does the first success when the
 * rule is configured for that.
 */
using System;

public class CRegla : ISavRWSerialise {

    private enum eTipo {
        T_OR, T_AND
    }

    public CRegla() 
    {
        // Starting not OK makes the End call at the top of Init do nothing on a fresh rule.
        m_bOk = false;
    }

    public bool IsOk() { return m_bOk; }
    public int Init(CMsb _data) {
        // Drops the arrays of any earlier Init, so the same rule can be initialised again.
        End();
        int iRes = 0;
       

        //defaults
        m_bActiva = true;
        m_bDesactivarCuandoSeCumpla = false;
        m_eTipo = eTipo.T_AND;
        m_uCantCondiciones = 0;
        m_uCantOperaciones = 0;
        m_uCantOperacionesNo = 0;
        m_uCantCondicionesCumplidas = 0;
        m_uVecesEjecutada = 0;
        m_papOperaciones = null;
        m_papOperacionesNo = null;
        m_papCondiciones = null;
        m_szNombre = "<SIN NOMBRE>";

        if (_data.FindKey("NOMBRE") != null) m_szNombre = _data.FindKeyedStr("NOMBRE", "");

        // TIPO
        string szTipo;
        // Only the texts OR and AND change the type; any other value keeps the AND default.
        if (_data.FindKey("TIPOANDOR") != null) {
            szTipo = _data.FindKeyedStr("TIPOANDOR", "");
            if (Base.strcmp("OR", szTipo) == 0) {
                m_eTipo = eTipo.T_OR;
            }
            else if (Base.strcmp("AND", szTipo) == 0) {
                m_eTipo = eTipo.T_AND;
            }
        }

        // SOLOLAPRIMERAVEZ makes the rule switch itself off after its first success; any other
        // text, including none, keeps it firing on every success.
        string szQueEvento = _data.FindKeyedStr("CUANDOEJECUTAR", "");
        if (Base.EqualString(szQueEvento, "SOLOLAPRIMERAVEZ")) {
            m_bDesactivarCuandoSeCumpla = true;
        } else if (Base.EqualString(szQueEvento, "CADAVEZQUESECUMPLA")) {
            m_bDesactivarCuandoSeCumpla = false;
        }

        //CONDICIONES
        CMsb pPars = _data.FindKey("CONDICIONES");
        if (pPars != null) m_uCantCondiciones = (uint)pPars.GetNumIndexed();
        if (m_uCantCondiciones > 0) {
            m_papCondiciones = new CCondicion[m_uCantCondiciones];
            // Each entry holds a type name at index 0 and that condition's parameters at index 1.
            // The loop stops at the first condition whose Init fails, which leaves the later slots
            // null.
            for (UInt32 i = 0; i < m_uCantCondiciones && iRes == 0; i++) {
                CMsb par = pPars.GetByIndex((int)i);
                //creo la condición, guardo su puntero
                //la inicializo y si falla devuelvo error
                CCondicion pCondicion = Int_RegistroCondiciones.CreaCondicion(par.GetByIndex(0).GetStr());
                if (iRes == 0) iRes = pCondicion.Init(par.GetByIndex(1));
                m_papCondiciones[i] = pCondicion;
            }
        }

        //OPERACIONES
        if (iRes == 0) {
            CMsb pOps = _data.FindKey("OPERACIONES");
            if (pOps != null) m_uCantOperaciones = (uint)pOps.GetNumIndexed();
            if (m_uCantOperaciones > 0) {
                m_papOperaciones = new COperacion[m_uCantOperaciones];
                // Unlike the condition loop, this one keeps going after a failure: later
                // operations are still created and stored, but their Init is skipped.
                for (UInt32 i = 0; i < m_uCantOperaciones; i++) {
                    CMsb par = pOps.GetByIndex((int)i);

                    COperacion pOperacion = Int_RegistroOperaciones.CreaOperacion(par.GetByIndex(0).GetStr());
                    if (iRes == 0) iRes = pOperacion.Init(par.GetByIndex(1));
                    m_papOperaciones[i] = pOperacion;
                }
            }
        }

        //OPERACIONES CUANDO NO SE CUMPLA
        if (iRes == 0) {
            // This list is optional; without it, nothing runs while the rule does not hold.
            CMsb pNoPars = _data.FindKey("OPERACIONES_CUANDO_NO_SE_CUMPLE");
            if (pNoPars != null) {
                m_uCantOperacionesNo = (uint)pNoPars.GetNumIndexed();
                if (m_uCantOperacionesNo > 0) {
                    m_papOperacionesNo = new COperacion[m_uCantOperacionesNo];
                    for (UInt32 i = 0; i < m_uCantOperacionesNo; i++) {
                        CMsb par = pNoPars.GetByIndex((int)i);

                        COperacion pOperacion = Int_RegistroOperaciones.CreaOperacion(par.GetByIndex(0).GetStr());
                        if (iRes == 0) iRes = pOperacion.Init(par.GetByIndex(1));
                        m_papOperacionesNo[i] = pOperacion;
                    }
                }
            }
        }

        //Condiciones cutres, al menos una condicion y una operacion forzosas
        if ( m_uCantCondiciones <= 0 || m_uCantOperaciones <= 0 ) 
            iRes = 1;

        //hay errores, marco la regla como desactivada y borro el codigo de error
        //ya habra alguien que lo detecte
        if (iRes != 0) {
            // A rule with no condition or no operation, or with any failed Init, is kept but
            // inactive. The error code is then cleared, so Init returns 0 and sets m_bOk in every
            // case, and a bad rule shows only as inactive.
            m_bActiva = false;
            iRes = 0;
        }

        m_bOk = iRes == 0;
        return iRes;
    }

    public void End() {
        // Only an OK rule releases its arrays; End then marks it not OK.
        if (IsOk())
        {
            DisposeCondicionesYOperaciones();

            m_bOk = false;
        }
    }

    // RealTime
    public void RecibeEvento(UInt32 _ev, UInt32 _param) {
        // Inactive rules ignore events, which also keeps these loops away from the slots that a
        // failed Init left null.
        if (m_bActiva) {
            for (UInt32 i = 0; i < m_uCantCondiciones; i++) {
                m_papCondiciones[i].RecibeEvento(_ev, _param);
            }
        }
    }

    public void NotificaBichoDestruido(CBicho pBicho)
    {
        if (m_bActiva)
        {
            for (UInt32 i = 0; i < m_uCantCondiciones; i++)
            {
                m_papCondiciones[i].NotificaBichoDestruido(pBicho);
            }
        }
    }
    public void NotificaBichoCogido(CBicho pBichoContenido, CBicho pBichoContenedor)
    {
        if (m_bActiva)
        {
            for (UInt32 i = 0; i < m_uCantCondiciones; i++)
            {
                m_papCondiciones[i].NotificaBichoCogido(pBichoContenido, pBichoContenedor);
            }
        }
    }
    public void NotificaBichoSoltado(CBicho pBichoDesContenido, CBicho pBichoContenedor)
    {
        if (m_bActiva)
        {
            for (UInt32 i = 0; i < m_uCantCondiciones; i++)
            {
                m_papCondiciones[i].NotificaBichoSoltado(pBichoDesContenido, pBichoContenedor);
            }
        }
    }
    public void Run() {
        if (m_bActiva) {
            // Conditions are updated before they are counted, so SeCumple reads the state from
            // this run.
            ActualizarEstadoCondiciones();
            ProcesarCondiciones();
        }
    }

    public void AntesPrimerRun() {
        if (m_bActiva) {
            for (UInt32 i = 0; i < m_uCantCondiciones; i++) {
                m_papCondiciones[i].AntesPrimerRun();
            }
            for (UInt32 i = 0; i < m_uCantOperaciones; i++) {
                m_papOperaciones[i].AntesPrimerRun();
            }
            for (UInt32 i = 0; i < m_uCantOperacionesNo; i++) {
                m_papOperacionesNo[i].AntesPrimerRun();
            }
        }
    }

    public void PostCargaBichos() {
        if (m_bActiva) {
            for (UInt32 i = 0; i < m_uCantCondiciones; i++) {
                m_papCondiciones[i].PostCargaBichos();
            }
            for (UInt32 i = 0; i < m_uCantOperaciones; i++) {
                m_papOperaciones[i].PostCargaBichos();
            }
            for (UInt32 i = 0; i < m_uCantOperacionesNo; i++) {
                m_papOperacionesNo[i].PostCargaBichos();
            }
        }
    }


    public int Serialise(ISavRW _pRW)
    {
        // Fields pass through the reader or writer in this fixed order, which must match on save
        // and load; the type is stored as one byte.
        m_bOk = _pRW.savType(m_bOk);
        m_bDesactivarCuandoSeCumpla = _pRW.savType(m_bDesactivarCuandoSeCumpla);
        m_bActiva = _pRW.savType(m_bActiva);
        m_eTipo = (eTipo)_pRW.savType((byte)m_eTipo);
        m_uCantCondiciones = _pRW.savType(m_uCantCondiciones);
        m_uCantOperaciones = _pRW.savType(m_uCantOperaciones);
        m_uCantOperacionesNo = _pRW.savType(m_uCantOperacionesNo);
        m_uCantCondicionesCumplidas = _pRW.savType(m_uCantCondicionesCumplidas);
        m_uVecesEjecutada = _pRW.savType(m_uVecesEjecutada);
        m_szNombre = _pRW.savStandardSerialise(m_szNombre);

        // The arrays come after the counts that bound every loop over them.
        m_papCondiciones = _pRW.savRegistroArray(m_papCondiciones);
        m_papOperaciones = _pRW.savRegistroArray(m_papOperaciones);
        m_papOperacionesNo = _pRW.savRegistroArray(m_papOperacionesNo);

        return 0;
    }

    //----------------------------------

    void ActualizarEstadoCondiciones() {
        for (UInt32 i = 0; i < m_uCantCondiciones; i++) {
            m_papCondiciones[i].Run();
        }
    }
    void ProcesarCondiciones() {
        if (m_bActiva) {
            // The count starts from zero on every run, so it reflects only the conditions that
            // hold now.
            m_uCantCondicionesCumplidas = 0;
            for (UInt32 i = 0; i < m_uCantCondiciones; i++) {
                if (m_papCondiciones[i].SeCumple()) {
                    m_uCantCondicionesCumplidas++;
                }
            }

            // For example, with 3 conditions of which 2 hold, an AND rule fails and runs the
            // operations for the not-held case, while an OR rule succeeds and runs its operations.
            if (LaReglaSeCumple()) {
                m_uVecesEjecutada++;

                for (UInt32 i = 0; i < m_uCantOperaciones; i++) {
                    m_papOperaciones[i].Exec();
                }

                // Switching off happens after the operations have run, so a first-time-only rule
                // still acts once. It then ignores every later Run and event until Init or a load
                // sets the flag again.
                if (m_bDesactivarCuandoSeCumpla) {
                    m_bActiva = false;
                }
            }
            else {
                for (UInt32 i = 0; i < m_uCantOperacionesNo; i++) {
                    m_papOperacionesNo[i].Exec();
                }
            }
        }
    }
    /// <summary>
    /// OR holds when at least one condition holds; AND holds when all of them do.
    /// </summary>
    bool LaReglaSeCumple() {
        bool bRes = false;

        switch (m_eTipo) {
            case eTipo.T_OR:
                bRes = (0 != m_uCantCondicionesCumplidas);
                break;
            case eTipo.T_AND:
                bRes = (m_uCantCondiciones == m_uCantCondicionesCumplidas);
                break;
        }

        return bRes;
    }

    void DisposeCondicionesYOperaciones()
    {
        // Only references are cleared; the conditions and operations get no other call.
        if (m_papCondiciones != null)
        {
            for (UInt32 i = 0; i < m_uCantCondiciones; i++)
            {
                if (m_papCondiciones[i] != null)
                {
                    m_papCondiciones[i] = null ;
                }
            }
            m_papCondiciones = null;
        }

        if (m_papOperaciones != null)
        {
            for (UInt32 i = 0; i < m_uCantOperaciones; i++)
            {
                if (m_papOperaciones[i] != null)
                {
                    m_papOperaciones[i] = null;
                }
            }
            m_papOperaciones = null;
        }

        if (m_papOperacionesNo != null)
        {
            for (UInt32 i = 0; i < m_uCantOperacionesNo; i++)
            {
                m_papOperacionesNo[i] = null;
            }
            m_papOperacionesNo = null;
        }
    }

    //MIEMBROS
    private bool m_bOk;
    /// <summary>
    /// Set from CUANDOEJECUTAR; when true, the first success clears m_bActiva.
    /// </summary>
    private bool m_bDesactivarCuandoSeCumpla;
    /// <summary>
    /// Gates runs and notifications; it is false after a failed Init or after a first-time-only
    /// success.
    /// </summary>
    private bool m_bActiva;
    private eTipo m_eTipo;
    private UInt32 m_uCantCondiciones;
    private UInt32 m_uCantOperaciones;
    private UInt32 m_uCantOperacionesNo;
    private UInt32 m_uCantCondicionesCumplidas;
    /// <summary>
    /// Counts successes; it is only incremented and saved here.
    /// </summary>
    private UInt32 m_uVecesEjecutada;
    private string m_szNombre;
    private CCondicion[] m_papCondiciones;
    private COperacion[] m_papOperaciones;
    private COperacion[] m_papOperacionesNo;
}
