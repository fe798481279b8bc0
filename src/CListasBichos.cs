/// <summary>
/// Keeps a fixed array of named bicho lists read from a CMsb, where each list's id is its index in
/// the source. A slot with an empty name counts as absent: ExisteLista, GetLista, GetNombreLista
/// and the per-list notifications all skip it. As a result, a list that fails to load leaves a gap
/// instead of shifting the ids of later lists. A list is filled either from a BICHOS entry or, for
/// an ESPECIAL entry, with every German bicho.
/// </summary>
public class CListasBichos : ISavRWSerialise {
    private class TListaBichos : ISavRWSerialise {
        public CListaBichos Lista = new CListaBichos();

        public string sNombre = "";

        public int Serialise(ISavRW _pRW) {
            Lista.Serialise(_pRW);
            sNombre = _pRW.savStandardSerialise(sNombre);
            return 0;
        }
    }

    /// <summary>
    /// GetIdLista returns this when no list matches, and ExisteLista rejects it.
    /// </summary>
    public const uint ID_INVALIDO = 4294967295u;

    private bool m_bOk;

    private uint m_uNumListas;

    private TListaBichos[] m_paListas;

    public CListasBichos() {
        m_bOk = false;
    }

    public void Dispose() {
        End();
    }

    /// <summary>
    /// The object is marked ready even when reading fails; the failure path empties everything,
    /// leaving zero lists.
    /// </summary>
    public int Init(CMsb pMsb) {
        End();
        BorraVars();
        if (pMsb != null && !LeerMsb(pMsb)) {
            LiberaVars();
            BorraVars();
        }
        m_bOk = true;
        return 0;
    }

    public void End() {
        if (IsOk()) {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk() {
        return m_bOk;
    }

    public bool ExisteLista(uint uId) {
        bool result = false;
        // A valid id must be below m_uNumListas and must name a slot whose name is not empty.
        if (IsOk() && uId >= 0 && uId < m_uNumListas && uId != ID_INVALIDO && m_paListas[uId].sNombre.Length != 0) {
            result = true;
        }
        return result;
    }

    public CListaBichos GetLista(uint uId) {
        CListaBichos result = null;
        if (IsOk() && ExisteLista(uId)) {
            result = m_paListas[uId].Lista;
        }
        return result;
    }

    public CListaBichos GetListaPorNombre(string pszNombre) {
        CListaBichos result = null;
        if (IsOk()) {
            uint idLista = GetIdLista(pszNombre);
            if (idLista != ID_INVALIDO) {
                result = GetLista(idLista);
            }
        }
        return result;
    }

    /// <summary>
    /// Exact, case-sensitive name match that skips blank slots. Returns ID_INVALIDO for a null name
    /// or when nothing matches. Example: with slots named "A", "" and "B", searching for "B"
    /// matches index 2.
    /// </summary>
    public uint GetIdLista(string pszNombre) {
        uint result = uint.MaxValue;
        bool encontrado = false;
        uint iLista = 0u;
        if (IsOk() && pszNombre != null) {
            while (!encontrado && iLista < m_uNumListas) {
                if (ExisteLista(iLista) && Base.strcmp(pszNombre, m_paListas[iLista].sNombre) == 0) {
                    encontrado = true;
                }
                iLista++;
            }
            if (encontrado) {
                // iLista has already moved past the match, so one is subtracted to get its index.
                result = iLista - 1;
            }
        }
        return result;
    }

    public string GetNombreLista(uint uId) {
        string result = null;
        if (IsOk() && ExisteLista(uId)) {
            result = m_paListas[uId].sNombre;
        }
        return result;
    }

    public void NotificaBichoDestruido(CBicho pBicho) {
        if (IsOk()) {
            for (uint iLista = 0u; iLista < m_uNumListas; iLista++) {
                if (ExisteLista(iLista)) {
                    GetLista(iLista).NotificaBichoDestruido(pBicho);
                }
            }
        }
    }

    public void AntesPrimerRun() {
        if (IsOk()) {
            for (uint iLista = 0u; iLista < m_uNumListas; iLista++) {
                if (ExisteLista(iLista)) {
                    GetLista(iLista).AntesPrimerRun();
                }
            }
        }
    }

    public void PostCargaBichos() {
        if (IsOk()) {
            for (uint iLista = 0u; iLista < m_uNumListas; iLista++) {
                if (ExisteLista(iLista)) {
                    GetLista(iLista).PostCargaBichos();
                }
            }
        }
    }

    /// <summary>
    /// Each TListaBichos writes its list first and then its name.
    /// </summary>
    public int Serialise(ISavRW _pRW) {
        m_bOk = _pRW.savType(m_bOk);
        m_uNumListas = _pRW.savType(m_uNumListas);
        m_paListas = _pRW.savSerialiseArray(m_paListas);
        return 0;
    }

    private void BorraVars() {
        m_uNumListas = 0u;
        m_paListas = null;
    }

    /// <summary>
    /// m_uNumListas is the loop bound, so this must run before BorraVars zeroes the count, as it
    /// does in Init.
    /// </summary>
    private void LiberaVars() {
        for (uint iLista = 0u; iLista < m_uNumListas; iLista++) {
            m_paListas[iLista].Lista.End();
            m_paListas[iLista].sNombre = "";
        }
        m_paListas = null;
    }

    private bool LeerMsb(CMsb pMsb) {
        bool result = true;
        if (pMsb == null) {
            result = false;
        } else if (pMsb.GetNumIndexed() == 0) {
            BorraVars();
        } else {
            // The array gets one slot per indexed child, and slot i is read from child i whatever
            // the outcome.
            m_uNumListas = (uint)pMsb.GetNumIndexed();
            m_paListas = Arrays.NewArray<TListaBichos>(m_uNumListas);
            for (uint iLista = 0u; iLista < m_uNumListas; iLista++) {
                m_paListas[iLista].sNombre = "";
                LeerUnaListaDelMsb(pMsb.GetByIndex((int)iLista), (int)iLista);
            }
        }
        return result;
    }

    private void LeerUnaListaDelMsb(CMsb pMsb, int iIndice) {
        int resultLectura = 1;
        if (pMsb == null) {
            return;
        }
        string nombre = pMsb.FindKeyedStr("NOMBRE");
        // A missing or empty NOMBRE leaves the slot blank without reading its contents.
        if (nombre.Length == 0) {
            m_paListas[iIndice].sNombre = "";
            return;
        }
        m_paListas[iIndice].sNombre = nombre;
        CMsb cMsb = pMsb.FindKey("BICHOS");
        if (cMsb != null) {
            // "BICHOS" takes priority over "ESPECIAL". If neither key is present, resultLectura
            // stays 1 and the list is discarded.
            resultLectura = LeerUnaListaNormalDelMsb(cMsb, iIndice);
        } else {
            cMsb = pMsb.FindKey("ESPECIAL");
            if (cMsb != null) {
                resultLectura = LeerUnaListaEspecialDelMsb(cMsb, iIndice);
            }
        }
        // A failed read blanks the name and ends the list, which turns the slot into a gap.
        if (m_paListas[iIndice].sNombre.Length == 0 || resultLectura != 0) {
            m_paListas[iIndice].sNombre = "";
            m_paListas[iIndice].Lista.End();
        }
    }

    private int LeerUnaListaNormalDelMsb(CMsb pMsbListaNormal, int iIndice) {
        return m_paListas[iIndice].Lista.InitMsb(pMsbListaNormal);
    }

    private int LeerUnaListaEspecialDelMsb(CMsb pMsbListaEspecial, int iIndice) {
        int result = 0;
        if (Base.EqualStringNoCase(pMsbListaEspecial.GetStr(), "TODOS_LOS_ALEMANES")) {
            CreaListaEspecialDeTodosLosAlemanes(iIndice);
        } else {
            result = 1;
        }
        return result;
    }

    private void CreaListaEspecialDeTodosLosAlemanes(int iIndice) {
        m_paListas[iIndice].Lista.Init();
        m_paListas[iIndice].Lista.InsertaTodosLosAlemanes();
    }
}
