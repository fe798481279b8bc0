/// <summary>
/// Implantación del tratamiento de Modifs. DAT PostInit.
/// </summary>
public class CModifDatPostInit
{
    // Constantes.
    public const int FP_CANDADA = 0;
    /// <summary>
    /// Each FP_ value is both a bit number passed to SetFlagNum and the index of its name in
    /// st_apszNameFlagsPuertas, so the two lists must stay in the same order.
    /// </summary>
    public const int FP_CERRADA_CON_LLAVE = 1;
    public const int FP_ELECTRIFICABLE = 2;
    public const int FP_ELECTRIFICADA = 3;
    public const int FP_BLOQUEADA = 4;
    public const int FP_EMPIEZA_ABIERTA = 5;
    public const int FP_INUTILIZADA = 6;

    /// <summary>
    /// Names are matched ignoring case; a flag name not in this list is skipped without error.
    /// </summary>
    private static readonly string[] st_apszNameFlagsPuertas =
    {
        "CANDADA",
        "CERRADA_CON_LLAVE",
        "ELECTRIFICABLE",
        "ELECTRIFICADA",
        "BLOQUEADA",
        "EMPIEZA_ABIERTA",
        "INUTILIZADA"
    };

    // Tipos.
    private class TInfoPuerta
    {
        public string pszToken;

        public CFlags Flags = new CFlags();

        public TInfoPuerta()
        {
            pszToken = null;
            Flags.ClearAll();
        }
    }

    // Atributos.
    private bool m_bOk;

    private TInfoPuerta[] m_paPuertas;

    private uint m_uCantPuertas;

    private string[] m_papszVallasElectrificadas;

    private uint m_uCantVallasElectrificadas;


    /// <summary>
    /// Constructor
    /// </summary>
    public CModifDatPostInit()
    {
        m_bOk = false;
    }


    /// <summary>
    /// Puesta en marcha .
    /// </summary>
    /// <param name="pMsb">Sección Modifs del .DAT:/. En NULL, no inicializa nada.</param>
    /// <returns></returns>
    public int Init(CMsb pMsb)
    {
        int iResult = 0;

        // Principio de todo.
        End();

        // Inicializa atributos.
        BorraVars();

        // With no section, nothing is loaded and the object still ends up operative, so every
        // lookup answers empty flags or false.
        if (pMsb != null)
        {
            // Init PUERTAS.
            iResult = Init_Puertas(pMsb.FindKey("PUERTAS"));

            // Init VALLAS_ELECTRIFICADAS
            if (iResult == 0) iResult = Init_VallasElectrificadas(pMsb.FindKey("VALLAS_ELECTRIFICADAS"));
        }

        //
        // Marcador para estado operativo.
        //
        if (iResult == 0) m_bOk = true;

        return (iResult);
    }


    /// <summary>
    /// Inicializa elementos que requieren ciertas garantías.
    /// </summary>
    public void PostInit()
    {
    }


    /// <summary>
    /// Destructor
    /// </summary>
    public void End()
    {
        // Data is only released when the previous Init succeeded; BorraVars in Init resets the
        // attributes regardless.
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }


    /// <summary>
    /// ¿Están cargados y dispuestos los datos de este singleton?
    /// </summary>
    /// <returns>true si ok, false en caso de que no.</returns>
    public bool IsOk()
    {
        return m_bOk;
    }


    /// <summary>
    /// Devuelve los flags de la puerta sym. indicado.
    /// </summary>
    /// <param name="pszToken">Simb. puerta</param>
    /// <returns>Flags igual de vacíos si no la encuentra.</returns>
    public CFlags GetFlagsPuerta(string pszToken)
    {
        CFlags Flags = new CFlags();

        bool bAcabado = false;
        // Only the first door whose token matches is used, so a duplicated token in the data
        // shadows the later entries.
        for (uint u = 0; (u < m_uCantPuertas) && (!bAcabado); u++)
        {
            if (Base.EqualStringNoCase(pszToken, m_paPuertas[u].pszToken))
            {
                bAcabado = true;
                // The stored CFlags is returned as it is, not a copy, so changes made by the
                // caller reach the loaded door.
                Flags = m_paPuertas[u].Flags;
            }
        }
        return (Flags);
    }


    /// <summary>
    /// Para la VALLA indicada, devuelve cierto o false si esta electrificada.
    /// </summary>
    /// <param name="pszToken">Simb. valla</param>
    /// <returns>false si no la encuentra.</returns>
    public bool EmpiezaElectrificadaLaValla(string pszToken)
    {
        bool bEmpiezaElectrificada = false;

        bool bAcabado = false;
        // Fences not listed in the section start unelectrified; the list holds only the ones that
        // start electrified.
        for (uint u = 0; (u < m_uCantVallasElectrificadas) && (!bAcabado); u++)
        {
            if (Base.EqualStringNoCase(pszToken, m_papszVallasElectrificadas[u]))
            {
                bAcabado = true;
                bEmpiezaElectrificada = true;
            }
        }
        return (bEmpiezaElectrificada);
    }

    //
    // Privados.
    //


    /// <summary>
    /// Libera memoria de atributos
    /// </summary>
    private void LiberaVars()
    {
        m_paPuertas = null;

        if (null != m_papszVallasElectrificadas)
        {
            for (uint u = 0; u < m_uCantVallasElectrificadas; u++)
            {
                m_papszVallasElectrificadas[u] = null;
            }
            m_papszVallasElectrificadas = null;
            m_papszVallasElectrificadas = null;
        }
    }


    /// <summary>
    /// Inicializa atributos
    /// </summary>
    private void BorraVars()
    {
        m_paPuertas = null;

        m_uCantPuertas = 0;

        m_papszVallasElectrificadas = null;

        m_uCantVallasElectrificadas = 0;
    }


    /// <summary>
    /// Init de puertas
    /// </summary>
    /// <param name="pMsb"></param>
    /// <returns></returns>
    private int Init_Puertas(CMsb pMsb)
    {
        int iResult = 0;

        if (null != pMsb)
        {
            // Every door gets an entry even if its TOKEN is missing, so the array length always
            // matches the section count.
            m_uCantPuertas = (uint)pMsb.GetNumIndexed();
            m_paPuertas = Arrays.NewArray<TInfoPuerta>(m_uCantPuertas);

            for (uint u = 0; u < m_uCantPuertas; u++)
            {
                CMsb pMsbPuerta = pMsb.GetByIndex((int)u);
                TInfoPuerta pPuerta = m_paPuertas[u];

                // El token es el nombre de la puerta.
                string pszToken = pMsbPuerta.FindKeyedStr_OBL("TOKEN", ref iResult);
                // Once one door has no TOKEN, iResult stays non-zero: the later doors keep a null
                // token and no flags, and Init reports the error.
                if (iResult == 0)
                {
                    pPuerta.pszToken = pszToken;
                }

                // Los flags de la puerta.
                CMsb pMsbFlags = pMsbPuerta.FindKey("FLAGS");
                if (null != pMsbFlags && 0 == iResult)
                {
                    for (int i = 0; i < pMsbFlags.GetNumIndexed(); i++)
                    {
                        pszToken = pMsbFlags.GetByIndex(i).GetStr();

                        bool bAcabado = false;
                        // Stops at the first matching name, so a repeated flag in the data only
                        // sets its bit again.
                        for (int j = 0; (j < st_apszNameFlagsPuertas.Length) && (!bAcabado); j++)
                        {
                            if (Base.EqualStringNoCase(pszToken, st_apszNameFlagsPuertas[j]))
                            {
                                // j doubles as the flag number, e.g. "BLOQUEADA" at index 4 sets
                                // FP_BLOQUEADA.
                                pPuerta.Flags.SetFlagNum(j);
                                bAcabado = true;
                            }
                        }
                    }
                }
            }
        }
        return (iResult);
    }


    /// <summary>
    /// Init de vallas inicialmente electrificadas
    /// </summary>
    /// <param name="pMsb"></param>
    /// <returns></returns>
    private int Init_VallasElectrificadas(CMsb pMsb)
    {
        int iResult = 0;

        // An empty or missing section leaves the list null with a count of zero, which the lookup
        // loop handles.
        if (null != pMsb && pMsb.GetNumIndexed() > 0)
        {
            m_uCantVallasElectrificadas = (uint)pMsb.GetNumIndexed();
            m_papszVallasElectrificadas = new string[m_uCantVallasElectrificadas];

            for (uint u = 0; u < m_uCantVallasElectrificadas; u++)
            {
                string pszToken = pMsb.GetByIndex((int)u).GetStr();
                m_papszVallasElectrificadas[u] = pszToken;
            }
        }
        return (iResult);
    }
}
