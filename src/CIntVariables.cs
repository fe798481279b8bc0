/// <summary>
/// Holds a fixed table of named, typed variables (int, float, string or bool) built from the
/// indexed children of a CMsb, and lets callers read or write them by index or by case-insensitive
/// name. Init reads each child's name, type literal and initial value into a TVar. GetIndice turns
/// a name into an index. Every getter and setter goes through GetVar, which yields null for an
/// index at or past the count. Serialise saves and restores the ok flag, the count and the array in
/// that order, so a load must follow the same sequence.
/// </summary>
public class CIntVariables : ISavRWSerialise
{
    /// <summary>
    /// One variable: its name, its type tag and one value field per type. Only the field matching
    /// Tipo is filled by Init and written by MiSav.
    /// </summary>
    private class TVar : ISavRWSerialise
    {
        public string sNombre;

        public TTipoDato Tipo;

        public int iValor;

        public float fValor;

        public string sValor;

        public bool bValor;

        public TVar()
        {
            sNombre = "";
            Tipo = TTipoDato.TD_DESCONOCIDO;
            sValor = "";
        }

        /// <summary>
        /// Transfers only the value field selected by Tipo, so Tipo must already hold its final
        /// value; for TD_DESCONOCIDO nothing is transferred.
        /// </summary>
        public int MiSav(ISavRW _pRW)
        {
            switch (Tipo)
            {
                case TTipoDato.TD_INT:
                    iValor = _pRW.savType(iValor);
                    break;
                case TTipoDato.TD_FLOAT:
                    fValor = _pRW.savType(fValor);
                    break;
                case TTipoDato.TD_BOOL:
                    bValor = _pRW.savType(bValor);
                    break;
                case TTipoDato.TD_STR:
                    sValor = _pRW.savStandardSerialise(sValor);
                    break;
            }
            return 0;
        }

        public int Serialise(ISavRW _pRW)
        {
            // Name and type come before the value because on load the type read here decides which
            // value field MiSav reads next.
            sNombre = _pRW.savStandardSerialise(sNombre);
            Tipo = (TTipoDato)_pRW.savType((uint)Tipo);
            MiSav(_pRW);
            return 0;
        }
    }

    /// <summary>
    /// The first four members follow the order of st_apszTiposDato, which lets GetTipoDato turn an
    /// array position straight into a type; CANT_TIPOS_TD equals that count.
    /// </summary>
    public enum TTipoDato : uint
    {
        TD_INT,
        TD_FLOAT,
        TD_STR,
        TD_BOOL,
        CANT_TIPOS_TD,
        TD_DESCONOCIDO = uint.MaxValue
    }

    public const uint IND_INVALIDO = uint.MaxValue;

    private const string MSBKEY_NOMBRE_VAR = "VAR";

    private const string MSBKEY_TIPO_VAR = "TIPO";

    private const string MSBKEY_VALOR_INICIAL = "VALOR";

    /// <summary>
    /// Index i holds the literal for the type whose enum value is i.
    /// </summary>
    private static string[] st_apszTiposDato = new string[4] { "INT", "FLOAT", "STR", "BOOL" };

    private TVar[] m_paVars;

    private bool m_bOk;

    private uint m_uCantVars;

    public CIntVariables()
    {
        m_bOk = false;
    }

    public void Dispose()
    {
        End();
    }

    /// <summary>
    /// Rebuilds the table. End and BorraVars first drop the old array and set the count to zero, so
    /// a null or childless CMsb leaves an empty table that still reports ok. result stays 0
    /// throughout.
    /// </summary>
    public int Init(CMsb pMsb)
    {
        int result = 0;
        End();
        BorraVars();
        if (pMsb != null && pMsb.GetNumIndexed() > 0)
        {
            m_uCantVars = (uint)pMsb.GetNumIndexed();
            m_paVars = Arrays.NewArray<TVar>(m_uCantVars);
            for (uint i = 0u; i < m_uCantVars; i++)
            {
                CMsb msbVar = pMsb.GetByIndex((int)i);
                TVar tVar = m_paVars[(int)i];
                tVar.sNombre = msbVar.FindKeyedStr_OBL("VAR");
                string pszLitTipo = msbVar.FindKeyedStr_OBL("TIPO");
                // A literal outside the four known ones gives TD_DESCONOCIDO, and the switch below
                // then reads no initial value.
                tVar.Tipo = GetTipoDato(pszLitTipo);
                switch (tVar.Tipo)
                {
                    case TTipoDato.TD_INT:
                        tVar.iValor = msbVar.FindKeyedInt("VALOR");
                        break;
                    case TTipoDato.TD_FLOAT:
                        tVar.fValor = msbVar.FindKeyedFloat("VALOR");
                        break;
                    case TTipoDato.TD_BOOL:
                        tVar.bValor = msbVar.FindKeyedBool("VALOR");
                        break;
                    case TTipoDato.TD_STR:
                        tVar.sValor = msbVar.FindKeyedStr("VALOR");
                        break;
                }
            }
        }
        m_bOk = result == 0;
        return result;
    }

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
    /// Scans in order and stops at the first case-insensitive match, so with duplicate names the
    /// earliest wins. Returns uint.MaxValue, the same value as IND_INVALIDO, when no name matches,
    /// and GetVar rejects that index.
    /// </summary>
    public uint GetIndice(string pszNombre, bool bAvisarDeError = true)
    {
        uint indice = uint.MaxValue;
        for (uint i = 0u; i < m_uCantVars && indice == uint.MaxValue; i++)
        {
            if (Base.stricmp(pszNombre, m_paVars[i].sNombre) == 0)
            {
                indice = i;
            }
        }
        return indice;
    }

    public TTipoDato GetTipo(uint uInd)
    {
        TVar var = GetVar(uInd);
        TTipoDato result = TTipoDato.TD_DESCONOCIDO;
        if (var != null)
        {
            result = var.Tipo;
        }
        return result;
    }

    /// <summary>
    /// An unknown index yields 0. The cast through uint and back keeps the stored bits, so negative
    /// values come back unchanged.
    /// </summary>
    public int GetInt(uint uInd)
    {
        uint valor = 0u;
        TVar var = GetVar(uInd);
        if (var != null)
        {
            valor = (uint)var.iValor;
        }
        return (int)valor;
    }

    public float GetFloat(uint uInd)
    {
        float result = 0f;
        TVar var = GetVar(uInd);
        if (var != null)
        {
            result = var.fValor;
        }
        return result;
    }

    /// <summary>
    /// Unlike the other getters, an unknown index gives null here.
    /// </summary>
    public string GetStr(uint uInd)
    {
        TVar var = GetVar(uInd);
        if (var != null)
        {
            return var.sValor;
        }
        return null;
    }

    public bool GetBool(uint uInd)
    {
        bool result = false;
        TVar var = GetVar(uInd);
        if (var != null)
        {
            result = var.bValor;
        }
        return result;
    }

    /// <summary>
    /// Each name lookup is a linear scan. An unknown name falls through to the index getter's
    /// default: 0, 0f, null or false.
    /// </summary>
    public int GetInt(string pszNombre)
    {
        return GetInt(GetIndice(pszNombre));
    }

    public float GetFloat(string pszNombre)
    {
        return GetFloat(GetIndice(pszNombre));
    }

    public string GetStr(string pszNombre)
    {
        return GetStr(GetIndice(pszNombre));
    }

    public bool GetBool(string pszNombre)
    {
        return GetBool(GetIndice(pszNombre));
    }

    /// <summary>
    /// The setters do not check Tipo. An int written into a FLOAT variable lands in iValor, which
    /// GetFloat never reads and MiSav does not save for that type.
    /// </summary>
    public void SetVarInt(uint uInd, int iVal)
    {
        TVar var = GetVar(uInd);
        if (var != null)
        {
            var.iValor = iVal;
        }
    }

    public void SetVarFloat(uint uInd, float fVal)
    {
        TVar var = GetVar(uInd);
        if (var != null)
        {
            var.fValor = fVal;
        }
    }

    public void SetVarStr(uint uInd, string pszVal)
    {
        TVar var = GetVar(uInd);
        if (var != null)
        {
            var.sValor = pszVal;
        }
    }

    public void SetVarBool(uint uInd, bool bVal)
    {
        TVar var = GetVar(uInd);
        if (var != null)
        {
            var.bValor = bVal;
        }
    }

    /// <summary>
    /// The order of these three calls is the save format. The count is restored apart from the
    /// array, and GetVar's bounds check relies on the two agreeing.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        m_bOk = _pRW.savType(m_bOk);
        m_uCantVars = _pRW.savType(m_uCantVars);
        m_paVars = _pRW.savSerialiseArray(m_paVars);
        return 0;
    }

    private void BorraVars()
    {
        m_uCantVars = 0u;
        m_paVars = null;
    }

    private void LiberaVars()
    {
        m_paVars = null;
    }

    /// <summary>
    /// The match is case-insensitive, so "float" or "Float" both stop at index 1, which is cast to
    /// TD_FLOAT. The loop ends on the first hit; no hit leaves TD_DESCONOCIDO.
    /// </summary>
    private TTipoDato GetTipoDato(string pszLitTipo, bool bAvisarDeError = true)
    {
        TTipoDato result = TTipoDato.TD_DESCONOCIDO;
        for (uint i = 0u; i < 4 && result == TTipoDato.TD_DESCONOCIDO; i++)
        {
            if (Base.EqualStringNoCase(st_apszTiposDato[i], pszLitTipo))
            {
                result = (TTipoDato)i;
            }
        }
        return result;
    }

    /// <summary>
    /// The class's only bounds check: uInd must be below m_uCantVars, so uint.MaxValue from a
    /// failed GetIndice gives null.
    /// </summary>
    private TVar GetVar(uint uInd)
    {
        TVar result = null;
        if (uInd < m_uCantVars)
        {
            result = m_paVars[uInd];
        }
        return result;
    }
}
