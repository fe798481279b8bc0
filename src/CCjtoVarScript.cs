/// <summary>
/// Holds a script's named, typed variables in an array and links to a parent set, so a lookup that
/// misses here continues up the chain. Variables come from a message block of alternating type and
/// name entries, from text parsed into such a block, or as a type-only copy of another set. FindVar
/// turns a name into a flat index in which local variables come first and the parent's follow,
/// offset by the local count. GetVar and the accessors that take uNumBase walk that numbering back
/// down the chain.
/// </summary>
public class CCjtoVarScript
{
    public CCjtoVarScript()
    {
        m_bOk = false;
        InitVacio();
    }

    public void Dispose()
    {
        End();
    }

    /// <summary>
    /// Reads from _pMsb itself when bYaTaMsb is set, otherwise from its VARIABLES key. A missing
    /// block is an error (1) only when bObligatorio is set; otherwise the set ends up empty but OK.
    /// On failure m_bOk stays false.
    /// </summary>
    public int Init(CMsb _pMsb, bool bYaTaMsb, CCjtoVarScript pCjtoPadre, bool bObligatorio = false)
    {
        End();
        BorraVars();
        m_pCjtoPadre = pCjtoPadre;
        int iRes = 0;
        CMsb pPosVars;
        if (bYaTaMsb)
            pPosVars = _pMsb;
        else
            pPosVars = _pMsb.FindKey("VARIABLES");

        if (pPosVars == null && bObligatorio)
            iRes = 1;

        if (iRes == 0 && pPosVars != null)
        {
            // m_bOk is true only for the AnadeVars call; iRes decides the final state below.
            m_bOk = true;
            iRes = AnadeVars(pPosVars);
            m_bOk = false;
        }


        if (iRes == 0)
            m_bOk = true;

        return iRes;
    }
    /// <summary>
    /// Copies the count, names, types and parent reference of pCjtoOrigen, but each variable gets a
    /// new CDatoScript built from its type alone. The loop stops at the first type that fails to
    /// initialise, leaves the later slots null and returns 1.
    /// </summary>
    public int Init(CCjtoVarScript pCjtoOrigen)
    {
        End();
        BorraVars();
        int iRes = 0;

        m_uCantVars = pCjtoOrigen.m_uCantVars;
        m_papVars = new TVarScript[m_uCantVars];

        m_pCjtoPadre = pCjtoOrigen.m_pCjtoPadre;

        for (uint i = 0; i < m_uCantVars && iRes == 0; i++)
        {
            var pDato = new CDatoScript();
            pDato.Init(pCjtoOrigen.m_papVars[i].pDato.GetTipo());
            if (!pDato.IsOk())
                iRes = 1;
            if (iRes == 0)
            {
                m_papVars[i] = new TVarScript();
                m_papVars[i].pDato = pDato;
                m_papVars[i].sNombre = pCjtoOrigen.m_papVars[i].sNombre;
            }
        }

        if (iRes == 0)
            m_bOk = true;

        return iRes;
    }

    /// <summary>
    /// Appends one variable per pair of indexed entries: the even index holds the type string and
    /// the next odd index holds the name. Example: 5 entries with 3 existing vars add 2 vars at
    /// indices 3 and 4, ignore the fifth entry and return 1 because the count is odd. After a type
    /// fails, iRes stays 1 and the remaining new slots stay null.
    /// </summary>
    public int AnadeVars(CMsb pMsbNewVars)
    {
        int iRes = 0;
        uint uCantNewVars = (uint)pMsbNewVars.GetNumIndexed();
        uint uNumVarsOld = m_uCantVars;
        bool bImpar = (uCantNewVars % 2) != 0;

        uCantNewVars /= 2;
        TVarScript[] papOldVars = m_papVars;
        m_uCantVars += uCantNewVars;
        // No array is allocated while the total is still zero; otherwise the old entries are
        // copied to the front of the larger array.
        if (m_uCantVars > 0)
            m_papVars = new TVarScript[m_uCantVars];

        for (uint i = 0; i < uNumVarsOld; i++)
            m_papVars[i] = papOldVars[i];

        papOldVars = null;
        for (uint i = 0; i < uCantNewVars; i++)
        {
            int iIndVar = (int)i * 2;
            int iVar = (int)(i + uNumVarsOld);
            string psz = pMsbNewVars.GetByIndex(iIndVar).GetStr();
            var pDato = new CDatoScript();
            pDato.Init(psz);
            if (!pDato.IsOk())
                iRes = 1;
            if (iRes == 0)
            {
                m_papVars[iVar] = new TVarScript();
                m_papVars[iVar].pDato = pDato;
                m_papVars[iVar].sNombre = pMsbNewVars.GetByIndex(iIndVar + 1).GetStr();
            }
        }

        if (bImpar)
            iRes = 1;

        return iRes;
    }
    /// <summary>
    /// Parses the text into a temporary block through the global manager, adds its pairs, then
    /// unloads the block. Null or empty text adds nothing and returns 0.
    /// </summary>
    public int AnadeVars(string pszNewVars)
    {
        int iRes = 0;
        CMsb pMsbVars = null;
        if (!string.IsNullOrEmpty(pszNewVars) && iRes == 0)
        {
            // Es la única forma de cargar bien las variables string y no necesita guardarse pq / no llega a ser gestionado.
            var bb = new ByteBuffer(pszNewVars);
            CInfoCMsb pInfo = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(bb, null);
            pMsbVars = pInfo.GetMsb();

            iRes = AnadeVars(pMsbVars);

            Globals.g_pGestorCMsb.UnLoadMsb(pInfo);
        }


        return iRes;
    }
    /// <summary>
    /// Resets to an empty, usable set under the given parent, so a newly constructed set is OK with
    /// no variables.
    /// </summary>
    public void InitVacio(CCjtoVarScript pCjtoPadre = null)
    {
        End();
        BorraVars();
        m_pCjtoPadre = pCjtoPadre;
        m_bOk = true;
    }

    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }
    public bool IsOk() => m_bOk;
    /// <summary>
    /// Matching ignores case, the first match wins and local names shadow the parent's. The result
    /// is uint.MaxValue when no set in the chain has the name. Example: with 3 local vars and the
    /// name at parent index 1, the result is 1 + 3 = 4, plus uNumBase.
    /// </summary>
    public uint FindVar(string pszNombreVar, uint uNumBase = 0)
    {
        uint nVar = uint.MaxValue;
        for (uint i = 0; i < m_uCantVars && nVar == uint.MaxValue; i++)
        {
            if (Base.stricmp(pszNombreVar, m_papVars[i].sNombre) == 0)
                nVar = i + uNumBase;
        }
        if (nVar == uint.MaxValue && m_pCjtoPadre != null)
            nVar = m_pCjtoPadre.FindVar(pszNombreVar, uNumBase + m_uCantVars);

        return nVar;
    }
    public TTipoDatoScript GetTipoVar(uint nVar, uint uNumBase = 0)
    {
        TVarScript pVar = GetVar(nVar, uNumBase);
        TTipoDatoScript tipo = TTipoDatoScript.TDS_INDEFINIDO;
        if (pVar != null)
            tipo = pVar.pDato.GetTipo();

        return tipo;
    }
    public TTipoDatoScript GetTipoVar(string pszNombreVar, uint uNumBase = 0)
    {
        TTipoDatoScript tipo = TTipoDatoScript.TDS_INDEFINIDO;
        uint nVar = FindVar(pszNombreVar, uNumBase);
        if (nVar != uint.MaxValue)
            tipo = GetTipoVar(nVar, uNumBase);

        return tipo;
    }
    public CDatoScript GetDatoVar(uint nVar, uint uNumBase = 0)
    {
        TVarScript pVar = GetVar(nVar, uNumBase);
        CDatoScript pDato = null;
        if (pVar != null)
            pDato = pVar.pDato;

        return pDato;
    }
    // Nuevo para replicar el funcionamiento de los punteros en C++ para variables de tipo lista
    public CDatoScript GetDatoVarIndice(uint nVar, uint nIndice, bool bWrap, uint uNumBase = 0)
    {
        TVarScript pVar = GetVar(nVar, uNumBase);
        CDatoScript pDato = null;
        if (pVar != null)
            pDato = pVar.pDato.GetDatoLista().GetDatoPorIndice(nIndice, bWrap);

        return pDato;
    }

    public uint GetCantVars() => m_uCantVars;
    /// <summary>
    /// Reads only this set's array and not the parent chain, so nVar must be below GetCantVars().
    /// </summary>
    public string GetNombreVar(uint nVar) => m_papVars[nVar].sNombre;
    public void SetDatoAVar(uint nVar, CDatoScript pDato, uint uNumBase = 0)
    {
        TVarScript pVar = GetVar(nVar, uNumBase);
        if (pVar != null)
            pVar.pDato.AsignaDatoScript(pDato);
    }

    // Asigna un dato a un elemento directo pq las variables lista no se gestionan bien con punteros

    public void SetDatoAElementoLista(uint nVar, CDatoScript pDato, uint uInd, uint uNumBase = 0)
    {
        TVarScript pVar = GetVar(nVar, uNumBase);
        if (pVar != null)
            pVar.pDato.AsignaDatoScriptAEleLista(pDato, uInd);
    }
    public void AddVar(uint nVar, CDatoScript pDato, uint uNumBase = 0)
    {
        TVarScript pVar = GetVar(nVar, uNumBase);
        if (pVar != null)
            pVar.pDato.AddDatoScript(pDato);
    }
    public void AddNum(uint nVar, int iNum, uint uNumBase = 0)
    {
        TVarScript pVar = GetVar(nVar, uNumBase);
        if (pVar != null)
            pVar.pDato.AddNum(iNum);
    }
    /// <summary>
    /// The value is converted to text before the target is looked up.
    /// </summary>
    public void GlogVar(uint nVar, CDatoScript pDato, uint uNumBase = 0)
    {
        TVarScript pVar = GetVar(nVar, uNumBase);
        string sz = DataSimpleScript.DSConv_Cadena(pDato).GetCadenaString();
        if (pVar != null)
            pVar.pDato.Glog(sz);
    }
    public void SetCjtoPadre(CCjtoVarScript pCjtoPadre) => m_pCjtoPadre = pCjtoPadre;
    /// <summary>
    /// Runs the post-load step on every variable even after a failure, and returns the first
    /// nonzero result.
    /// </summary>
    public int PostCargaBichos()
    {
        int iRes = 0;
        if (IsOk())
        {
            for (uint i = 0; i < m_uCantVars; i++)
            {
                int iResTemp = m_papVars[i].PostCargaBichos();
                if (iRes == 0)
                    iRes = iResTemp;
            }
        }
        return iRes;
    }

    // private

    TVarScript GetVar(uint _nVar, uint uNumBase = 0)
    {
        TVarScript pVar = null;
        // Subtracting the base undoes FindVar's offset. An index past this set's count goes to the
        // parent with this set's count as the base. Example: local count 3 and nVar 4 gives a
        // parent call with base 3, which resolves the parent's index 1.
        uint nVar = _nVar - uNumBase;
        if (nVar < m_uCantVars)
            pVar = m_papVars[nVar];
        if (pVar == null && m_pCjtoPadre != null)
            pVar = m_pCjtoPadre.GetVar(nVar, m_uCantVars);

        return pVar;
    }

    void BorraVars()
    {
        m_uCantVars = 0;
        m_papVars = null;
        m_pCjtoPadre = null;
    }
    void LiberaVars()
    {
        m_papVars = null; // Libera la memoria.
    }

    int miSav(ISavRW _pRW)
    {
        m_papVars = _pRW.savSerialiseArray(m_papVars);
        // On reading, the count is rebuilt from the loaded array and the parent is dropped, so
        // lookups stay local until SetCjtoPadre is called.
        if (_pRW.IsReading()) m_uCantVars = m_papVars == null ? 0 : (uint)m_papVars.Length;
        if (_pRW.IsReading()) m_pCjtoPadre = null;
        return 0;
    }
    public int Serialise(ISavRW _pRW)
    {
        // m_bOk is handled before the array, so reading and writing must keep this order.
        m_bOk = _pRW.savType(m_bOk);
        miSav(_pRW);
        return 0;
    }

    // private:
    bool m_bOk; // Para comprobar si todo va bien

    uint m_uCantVars;       // Cant. de variables en este cjto
    TVarScript[] m_papVars;      // Vector de variables de este cjto
    CCjtoVarScript m_pCjtoPadre;     // Apunta al cjto de variables del padre.
}
