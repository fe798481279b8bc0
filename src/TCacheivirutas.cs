/*
 * Holds the bookkeeping a CBicho uses for the CBicho objects it tows, plus helpers for loading
 * saves and for path planning. CRemolque keeps a list of TInfoBichoLlevado entries. Inserting a
 * CBicho copies its world-list state, removes it from the world lists and marks it with the
 * remolcador; releasing it restores the saved state, and Run moves every towed CBicho to the
 * remolcador's place. RutasAAgua fills an abstract path for a CBicho, starting from
 * CalculaPuntoSalida when GetBichoHabitaculoEnElQueEsta reports one. CSavBichos and CSavEntes fill
 * fixed-size, token-keyed tables while loading, and TBichoToken keeps a CBicho reference together
 * with its token so either can be rebuilt from the other.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Entry for one towed CBicho: the reference plus the CEstadoListas it had when it was inserted,
/// kept so its world-list membership can be restored when it is released.
/// </summary>
public class TInfoBichoLlevado : ISavRWSerialise
{
    public CBicho pBicho;
    public CEstadoListas EstadoActualEnListas = new CEstadoListas();

    /// <summary>
    /// Writes or reads the CBicho reference through savPtr and then the list state, in that fixed
    /// order; always returns 0.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        int iRes = 0;

        pBicho = _pRW.savPtr(pBicho);
         
        EstadoActualEnListas.Serialise(_pRW);

        return iRes;
    }
    /// <summary>
    /// Copies the reference, not the CBicho, and hands the state to CEstadoListas.CopyFrom on the
    /// already allocated EstadoActualEnListas instead of replacing that object.
    /// </summary>
    public void CopyFrom(TInfoBichoLlevado aSrc)
    {
        // Se supone que pBicho lo tengo ya inicializado.
        pBicho = aSrc.pBicho;

        EstadoActualEnListas.CopyFrom(aSrc.EstadoActualEnListas);
    }
};


//-----------------------------------------------------------------------------
//-----------------------------------------------------------------------------
//-----------------------------------------------------------------------------
//-----------------------------------------------------------------------------
//-----------------------------------------------------------------------------
public class CRemolque : ISavRWSerialise
{
    /// <summary>
    /// A single iterator shared by all the scanning methods. Each scan starts with Set on the list,
    /// so one scan must not call another method that scans while it is still running.
    /// </summary>
    CLinkedListPtrIterator<TInfoBichoLlevado> m_TInfoBichoLlevado_Iterator = new CLinkedListPtrIterator<TInfoBichoLlevado>();
    CLinkedListPtr<TInfoBichoLlevado>         m_ListaBichosLlevados        = new CLinkedListPtr<TInfoBichoLlevado>();

    /// <summary>
    /// Set by Init and by Serialise; End frees the list only while this is true.
    /// </summary>
    bool m_bOk;
    /// <summary>
    /// The CBicho that tows the others: Run takes position, sector and escenario from it, and
    /// InsertaBicho stores it in each towed CBicho.
    /// </summary>
    CBicho m_pBichoRemolcador;

    //-------------------------------------------------------------------------
    public CRemolque()
    {
        m_bOk = false;
    }
    //-------------------------------------------------------------------------
    public int Init(CBicho pBicho)
    {
        BorraVars();

        m_pBichoRemolcador = pBicho;

        m_bOk = true;
        return 0;
    }
    //-------------------------------------------------------------------------
    public void End()
    {
        if (m_bOk)
        {
            LiberaVars();
        }
    }
    //-------------------------------------------------------------------------
    public bool IsOk()
    {
        return m_bOk;
    }
    //-------------------------------------------------------------------------
    public void Run()
    {
        m_TInfoBichoLlevado_Iterator.Set(m_ListaBichosLlevados, true);
        TVector3 vPosNueva = m_pBichoRemolcador.m_DescPos.Posicion;
        TSector pSectorNuevo = m_pBichoRemolcador.GetSector();
        int iEscenario = m_pBichoRemolcador.m_nEscenario;
        while (!m_TInfoBichoLlevado_Iterator.IsAtEnd)
        {
            ((TInfoBichoLlevado)m_TInfoBichoLlevado_Iterator).pBicho.Transfer(iEscenario, vPosNueva, pSectorNuevo);
            m_TInfoBichoLlevado_Iterator++;
        }
        m_TInfoBichoLlevado_Iterator.End();

        return;
    }
    //-------------------------------------------------------------------------
    // Los int devueltos son tipo res, por si sumo de 0 o 1.
    public int InsertaBicho_Ret(CBicho pBicho)
    {
        return this.InsertaBicho(pBicho, false);
    }
    //-------------------------------------------------------------------------
    // Los int devueltos son tipo res, por si sumo de 0 o 1.
    public int InsertaBicho_Inm(CBicho pBicho)
    {
        return this.InsertaBicho(pBicho, true);
    }
    //-------------------------------------------------------------------------
    // Los int devueltos son tipo res, por si sumo de 0 o 1.
    public int SacaBicho(CBicho pBicho)
    {
        bool bSalir = false;
        TInfoBichoLlevado pInfoBichoLlevado = null;

        m_TInfoBichoLlevado_Iterator.Set(m_ListaBichosLlevados, true);
        while (!m_TInfoBichoLlevado_Iterator.IsAtEnd && !bSalir)
        {
            TInfoBichoLlevado pActInfoBichoLlevado = (TInfoBichoLlevado)m_TInfoBichoLlevado_Iterator;
            if (pActInfoBichoLlevado.pBicho == pBicho)
            {
                pInfoBichoLlevado = pActInfoBichoLlevado;
                bSalir = true;
            }
            else
            {
                m_TInfoBichoLlevado_Iterator++;
            }
        }
        m_TInfoBichoLlevado_Iterator.End();

        if (bSalir)
        {
            Globals.g_pMundo.MeteBichoEnListas(pInfoBichoLlevado.pBicho, pInfoBichoLlevado.EstadoActualEnListas.GetFlags() & 447u);

            pInfoBichoLlevado.pBicho.SetBichoRemolqueEnElQueEsta(null);
            m_ListaBichosLlevados.Saca(pInfoBichoLlevado);
            pInfoBichoLlevado = null;
        }

        return 0;
    }
    /// <summary>
    /// Works on an entry the caller already holds instead of searching by CBicho, and restores the
    /// saved flags unmasked. Returns 1 when the list's Saca reports failure and 0 otherwise,
    /// including when the entry is not in the list.
    /// </summary>
    public int SacaInfoBichoLlevado(TInfoBichoLlevado pInfoBichoLlevado)
    {
        int res = 0;

        if (m_ListaBichosLlevados.EstaInsertado(pInfoBichoLlevado))
        {
            CBicho pBicho = pInfoBichoLlevado.pBicho;
            Globals.g_pMundo.MeteBichoEnListas(pBicho, pInfoBichoLlevado.EstadoActualEnListas.GetFlags());

            pBicho.SetBichoRemolqueEnElQueEsta(null);
            if (!m_ListaBichosLlevados.Saca(pInfoBichoLlevado)) res |= 1;
            pInfoBichoLlevado = null;
        }

        return res;
    }
    //-------------------------------------------------------------------------
    // Los int devueltos son tipo res, por si sumo de 0 o 1.
    public int SacaBichoEnPos(CBicho pBicho, TVector3 Pos, TSector pSector, int iEscenario)
    {
        bool bSalir = false;
        TInfoBichoLlevado pInfoBichoLlevado = null;

        m_TInfoBichoLlevado_Iterator.Set(m_ListaBichosLlevados, true);
        while (!m_TInfoBichoLlevado_Iterator.IsAtEnd && !bSalir)
        {
            TInfoBichoLlevado pActInfoBichoLlevado = (TInfoBichoLlevado)m_TInfoBichoLlevado_Iterator;
            if (pActInfoBichoLlevado.pBicho == pBicho)
            {
                pInfoBichoLlevado = pActInfoBichoLlevado;
                bSalir = true;
            }
            else
            {
                m_TInfoBichoLlevado_Iterator++;
            }
        }
        m_TInfoBichoLlevado_Iterator.End();

        if (bSalir)
        {
            m_ListaBichosLlevados.Saca(pInfoBichoLlevado);

            pInfoBichoLlevado.pBicho.SetBichoRemolqueEnElQueEsta(null);
            pInfoBichoLlevado.pBicho.Teleport(Pos, pInfoBichoLlevado.pBicho.GetAngulo(), (uint)iEscenario, pSector, true);
            Globals.g_pMundo.MeteBichoEnListas(pInfoBichoLlevado.pBicho, pInfoBichoLlevado.EstadoActualEnListas.GetFlags() & 447u);

            pInfoBichoLlevado = null;
        }

        return 0; 
    }
    /// <summary>
    /// Entry-based variant: puts the CBicho back into the world lists first with unmasked flags,
    /// then clears its remolque and moves it with Transfer rather than Teleport.
    /// </summary>
    public int SacaInfoBichoLlevadoEnPos(TInfoBichoLlevado pInfoBichoLlevado, TVector3 Pos, TSector pSector, int iEscenario)
    {
        int res = 0;

        if (m_ListaBichosLlevados.EstaInsertado(pInfoBichoLlevado))
        {
            CBicho pBicho = pInfoBichoLlevado.pBicho;
            Globals.g_pMundo.MeteBichoEnListas(pBicho, (pInfoBichoLlevado.EstadoActualEnListas.GetFlags()));

            pBicho.SetBichoRemolqueEnElQueEsta(null);
            pBicho.Transfer(iEscenario, Pos, pSector);
            if (!m_ListaBichosLlevados.Saca(pInfoBichoLlevado)) res |= 1;
            pInfoBichoLlevado = null;
        }

        return res;
    }
    //-------------------------------------------------------------------------
    public bool CompruebaHayAlgunBichoDeTipo(TipoBicho Tipo)
    {
        m_TInfoBichoLlevado_Iterator.Set(m_ListaBichosLlevados, true);
        bool bSalir = false;
        while (!m_TInfoBichoLlevado_Iterator.IsAtEnd && !bSalir)
        {
            if (((TInfoBichoLlevado)m_TInfoBichoLlevado_Iterator).pBicho.GetTipoBicho() == Tipo)
            {
                bSalir = true;
            }
            m_TInfoBichoLlevado_Iterator++;
        }
        m_TInfoBichoLlevado_Iterator.End();
        return bSalir;
    }
    //-------------------------------------------------------------------------
    public int GetNumBichosDeTipo(TipoBicho Tipo)
    {
        m_TInfoBichoLlevado_Iterator.Set(m_ListaBichosLlevados, true);
        int res = 0;
        while (!m_TInfoBichoLlevado_Iterator.IsAtEnd)
        {
            if (((TInfoBichoLlevado)m_TInfoBichoLlevado_Iterator).pBicho.GetTipoBicho() == Tipo)
            {
                res++;
            }
            m_TInfoBichoLlevado_Iterator++;
        }
        return res;
    }
    //-------------------------------------------------------------------------
    public bool CompruebaEstaSiendoLlevado(CBicho pBicho)
    {
        m_TInfoBichoLlevado_Iterator.Set(m_ListaBichosLlevados, true);
        bool res = false;
        while (!m_TInfoBichoLlevado_Iterator.IsAtEnd && !res)
        {
            if (((TInfoBichoLlevado)m_TInfoBichoLlevado_Iterator).pBicho == pBicho)
            {
                res = true;
            }
            m_TInfoBichoLlevado_Iterator++;
        }
        m_TInfoBichoLlevado_Iterator.End();
        return res;
    }
    //-------------------------------------------------------------------------
    public bool LlevaAlgunBicho()
    {
        return (m_ListaBichosLlevados.Cuenta() != 0);
    }
    //-------------------------------------------------------------------------
    public CLinkedListPtr<TInfoBichoLlevado> GetListaBichosLlevados()
    {
        return m_ListaBichosLlevados;
    }
    //-------------------------------------------------------------------------
    public void GetInfoBichoLlevado(CBicho pBicho, TInfoBichoLlevado pInfoBicho)
    {
        bool bSalir = false;
        m_TInfoBichoLlevado_Iterator.Set(m_ListaBichosLlevados, true);
        while (!m_TInfoBichoLlevado_Iterator.IsAtEnd && !bSalir)
        {
            TInfoBichoLlevado pInfoBichoLlevado = (TInfoBichoLlevado)m_TInfoBichoLlevado_Iterator;
            if (pInfoBichoLlevado.pBicho == pBicho)
            {
                pInfoBicho.CopyFrom(pInfoBichoLlevado);
            }
            m_TInfoBichoLlevado_Iterator++;
        }
        m_TInfoBichoLlevado_Iterator.End();
    }
    //-------------------------------------------------------------------------
    public int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading()) BorraVars();

        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            m_pBichoRemolcador = _pRW.savPtr(m_pBichoRemolcador);
            _pRW.SavSerialiseList<TInfoBichoLlevado>(m_ListaBichosLlevados);
        }

        return 0;
    }
    //-------------------------------------------------------------------------

    //-------------------------------------------------------------------------
    private int InsertaBicho(CBicho pBicho, bool bInmediato)
    {
        int res = 0;
        TInfoBichoLlevado pInfo = new TInfoBichoLlevado();
        pInfo.pBicho = pBicho;
        pInfo.EstadoActualEnListas.CopyFrom(pBicho.GetEstadoListas());

        Globals.g_pMundo.SacaBichoDeListas(pBicho, 447u);
        pBicho.SetBichoRemolqueEnElQueEsta(m_pBichoRemolcador);

        m_ListaBichosLlevados.Inserta(pInfo);

        return res;
    }
    //-------------------------------------------------------------------------
    private void LiberaVars()
    {
        m_TInfoBichoLlevado_Iterator.Set(m_ListaBichosLlevados, true);
        while (!m_TInfoBichoLlevado_Iterator.IsAtEnd)
        {
            TInfoBichoLlevado pInfo = (TInfoBichoLlevado)m_TInfoBichoLlevado_Iterator;
            m_TInfoBichoLlevado_Iterator.BorraAct();
            pInfo = null;
        }
        m_TInfoBichoLlevado_Iterator.End();
    }
    //-------------------------------------------------------------------------
    private void BorraVars()
    {
        m_pBichoRemolcador = null;
    }
}
public static class RutasAAgua
{
    /// <summary> What RI_CalculaRutaAAgua returns: 1, no path to the water (0 when one is found). </summary>
    public static class EPathResult
    {
        public const int eRA_Imposible = 1;
    }
    //-------------------------------------------------------------------------
    /// <summary>
    /// Realiza todos los calculos del path (abstracto y espacial) para ir a un agua.
    /// Se calcula desde donde esta el bicho hasta el destino pasado.
    /// </summary>
    public static int RI_CalculaRutaAAgua(CBicho pBicho, TVector3 pSrcPos, TSector pSrcSector, TVector3 pDestPos, TSector pDestSector, CAbstractPath pDestAbstractPath)
    {
        // Starts at 1 (eRA_Imposible) and becomes 0 only when PF_FindPath returns 0.
        int iRes = 1;

        CFlagYVal EstadosInteresantes = new CFlagYVal();

        TVector3 SrcStartPosition = default(TVector3);
        TSector SrcStartSector = null;

        // Without a CBicho, a destination sector and a path object to fill, nothing is computed
        // and 1 is returned.
        if ((pBicho != null) && (pDestSector != null) && (pDestAbstractPath != null))
        {
            bool bMustMakeThePath = false;

            // When GetBichoHabitaculoEnElQueEsta is not null, pSrcPos and pSrcSector are ignored
            // and the start comes from CalculaPuntoSalida, which must return 0. A missing CUsaHab
            // or a nonzero result leaves the result at 1.
            if (pBicho.GetBichoHabitaculoEnElQueEsta() != null)
            {
                CUsaHab pUseHabitaclesPersonaje = pBicho.GetUsaHab();
                if (pUseHabitaclesPersonaje != null)
                {
                    if (pUseHabitaclesPersonaje.CalculaPuntoSalida(ref SrcStartPosition, ref SrcStartSector) == 0)
                    {
                        bMustMakeThePath = true;
                    }
                }
            }
            else
            {
                // Otherwise the caller's start position is used, but only if it comes with a
                // sector.
                if (pSrcSector != null)
                {
                    SrcStartPosition = pSrcPos;
                    SrcStartSector = pSrcSector;
                    bMustMakeThePath = true;
                }
            }

            if (bMustMakeThePath)
            {
                // The path object and EstadosInteresantes are cleared before each search, so no
                // earlier result mixes into this one.
                pDestAbstractPath.Init();
                EstadosInteresantes.Reset();

                if (PathFinder.PF_FindPath(pBicho, SrcStartSector, SrcStartPosition, pDestSector,
                                           pDestPos, pDestAbstractPath, TTipoMovilidad.TMOV_ALIADO_SIGUIENTE_OBJETIVO,
                                           1919u,
                                           EstadosInteresantes, true) == 0)
                {
                    iRes = 0;
                }
            }
        }
        return iRes;
    }
    //-------------------------------------------------------------------------
    /// <summary>
    /// Realiza todos los calculos del path (abstracto y espacial) para ir a un agua.
    /// Se calcula desde donde esta el bicho hasta el destino pasado.
    /// </summary>
    public static int RI_CalculaRutaIndicativa(CBicho pBicho, TVector3 pSrcPos, TSector pSrcSector, TVector3 pDestPos, TSector pDestSector, CAbstractPath pDestAbstractPath)
    {
        int iRes = 1;

        CFlagYVal EstadosInteresantes = new CFlagYVal();

        TVector3 SrcStartPosition = default(TVector3);
        TSector SrcStartSector = null;

        if ((pBicho != null) && (pDestSector != null) && (pDestAbstractPath != null))
        {
            bool bMustMakeThePath = false;

            if (pBicho.GetBichoHabitaculoEnElQueEsta() != null)
            {
                CUsaHab pUseHabitaclesPersonaje = pBicho.GetUsaHab();
                if (pUseHabitaclesPersonaje != null)
                {
                    if (pUseHabitaclesPersonaje.CalculaPuntoSalida(ref SrcStartPosition, ref SrcStartSector) == 0)
                    {
                        bMustMakeThePath = true;
                    }
                }
            }
            else
            {
                if (pSrcSector != null)
                {
                    SrcStartPosition = pSrcPos;
                    SrcStartSector = pSrcSector;
                    bMustMakeThePath = true;
                }
            }

            if (bMustMakeThePath)
            {
                pDestAbstractPath.Init();
                EstadosInteresantes.Reset();

                if (PathFinder.PF_FindPath(pBicho, SrcStartSector, SrcStartPosition, pDestSector,
                                           pDestPos, pDestAbstractPath, TTipoMovilidad.TMOV_ALIADO_SIGUIENTE_OBJETIVO,
                                           1919u,
                                           EstadosInteresantes, true) == 0)
                {
                    iRes = 0;
                }
            }
        }

        return iRes;
    }
};
//-------------------------------------------------------------------------------
//-------------------------------------------------------------------------------
//-------------------------------------------------------------------------------
//-------------------------------------------------------------------------------
//-------------------------------------------------------------------------------
//-------------------------------------------------------------------------------
//-------------------------------------------------------------------------------
public class CSavBichos
{
    bool m_bOk;
    int  m_iNum;
    int  m_iActNum;
    /// <summary>
    /// Filled in creation order by CreaBicho; m_iActNum is the next free slot, and m_dictionary
    /// maps each token to its slot.
    /// </summary>
    CBicho[] m_paBichos;
    System.Collections.Generic.Dictionary<string, int> m_dictionary = new System.Collections.Generic.Dictionary<string,int>();
    //-------------------------------------------------------------------------
    //-------------------------------------------------------------------------
    public CSavBichos()
    {
        m_bOk = false;
    }
    //-------------------------------------------------------------------------
    public int Init(int iNum)
    {
        End();
        BorraVars();

        m_iNum     = iNum;
        m_paBichos = new CBicho[iNum];

        m_bOk = true;
        return 0;
    }
    //-------------------------------------------------------------------------
    public void End()
    {
        BorraVars();
        m_bOk = false;
    }
    //-------------------------------------------------------------------------
    public bool IsOk()
    {
        return m_bOk;
    }
    //-------------------------------------------------------------------------
    public CBicho GetBicho(string pszToken)
    {
        int outputValue;
        if (m_dictionary.TryGetValue(pszToken, out outputValue))
        {
            return this.GetBicho(outputValue);
        }
        return null;
    }
    //-------------------------------------------------------------------------
    public CBicho GetBicho(int iNum)
    {
        if (iNum < m_iNum)
        {
            return m_paBichos[iNum];
        }
        return null;
    }
    //-------------------------------------------------------------------------
    public void CreaBicho(string pszToken)
    {
        m_paBichos[m_iActNum] = new CBicho();

        m_dictionary.Add(pszToken, m_iActNum);

        ++m_iActNum;
    }
    //-------------------------------------------------------------------------
    private void BorraVars()
    {
        m_paBichos = null;
        m_iNum     = 0;
        m_iActNum  = 0;
        m_dictionary.Clear();
    }
};
//-------------------------------------------------------------------------------
//-------------------------------------------------------------------------------
//-------------------------------------------------------------------------------
//-------------------------------------------------------------------------------
//-------------------------------------------------------------------------------
//-------------------------------------------------------------------------------
//-------------------------------------------------------------------------------
public class CSavEntes
{
    /// <summary>
    /// Slot pairing an entity with the token it was created under.
    /// </summary>
    public class TEnteAndToken
    {
        public CEnte pEnte;
        public string Token = new string('\0', 32);

        public TEnteAndToken()
        {
        }
    };
    //-------------------------------------------------------------------------
    //-------------------------------------------------------------------------
    bool m_bOk;
    int m_iNum;
    int m_iActNum;
    /// <summary>
    /// Filled in order by CreaEnte; m_iActNum is the next free slot.
    /// </summary>
    TEnteAndToken[] m_paEnteAndToken;
    //-------------------------------------------------------------------------
    public CSavEntes()
    {
        m_bOk = false;
    }
    //-------------------------------------------------------------------------
    public int Init(int iNum)
    {
        int res = 0;

        End();
        BorraVars();

        m_iNum = iNum;
        m_paEnteAndToken = Arrays.NewArray<TEnteAndToken>(iNum);

        for (int i = 0; i < iNum; ++i)
        {
            m_paEnteAndToken[i].Token = "";
            m_paEnteAndToken[i].pEnte = null;
        }

        if (res == 0)
            m_bOk = true;
        else LiberaVars();

        if (!IsOk()) return 1;

        return res;
    }
    //-------------------------------------------------------------------------
    public void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            m_bOk = false;
        }
    }
    //-------------------------------------------------------------------------
    public bool IsOk()
    {
        return m_bOk;
    }
    //-------------------------------------------------------------------------
    public CEnte GetEnte(string pszToken)
    {
        CEnte pEnte = null;

        for (int i = 0; i < m_iNum; ++i)
        {
            if (Base.strcmp(m_paEnteAndToken[i].Token, pszToken) == 0)
            {
                pEnte = m_paEnteAndToken[i].pEnte;
            }
        }
        return pEnte;
    }
    //-------------------------------------------------------------------------
    public CEnte GetEnte(int iNum)
    {
        if (iNum < m_iNum)
        {
            return m_paEnteAndToken[iNum].pEnte;
        }
        return null;
    }
    //-------------------------------------------------------------------------
    public TEnteAndToken GetEnteAndToken(int iNum)
    {
        if (iNum < m_iNum)
        {
            return m_paEnteAndToken[iNum];
        }
        return null;
    }
    //-------------------------------------------------------------------------
    public CEnte CreaEnte(string pszToken, string pszTipo)
    {
        m_paEnteAndToken[m_iActNum].pEnte = RegistroEntes.CreaEnte(pszTipo);
        if (pszToken != null)
        {
            m_paEnteAndToken[m_iActNum].Token = pszToken;
        }
        else
        {
            m_paEnteAndToken[m_iActNum].Token = "";
        }
        ++m_iActNum;

        return m_paEnteAndToken[m_iActNum - 1].pEnte;
    }
    //-------------------------------------------------------------------------
    private void BorraVars()
    {
        m_paEnteAndToken = null;
        m_iNum = 0;
        m_iActNum = 0;
    }
    //-------------------------------------------------------------------------
    private void LiberaVars()
    {
        m_paEnteAndToken = null;
    }
};

/// <summary>
/// Pairs a CBicho reference with its token so the reference can be rebuilt after loading.
/// </summary>
public class TBichoToken : ISavRWSerialise
{
    public CBicho pBicho;
    public string szToken;

    //-------------------------------------------------------------------------
    public int Serialise(ISavRW _pRW)
    {
        szToken = _pRW.savStandardSerialise(szToken);

        return 0;
    }
    //-----------------------------------------------------------------------------
    public TBichoToken()
    {
        BorraVars();
    }
    //-----------------------------------------------------------------------------
    public int BuscaPuntero(bool bAvisaError = true)
    {
        int iRes = 0;

        if (szToken.Length != 0)
        {
            pBicho = Globals.g_pMundo.GetBichoPorToken(szToken, bAvisaError);
            if (pBicho == null) iRes = 1;
        }

        return iRes;
    }
    //-----------------------------------------------------------------------------
    public void BuscaToken()
    {
        szToken = pBicho.GetToken();
    }
    //-----------------------------------------------------------------------------
    public void SetBicho(CBicho _pBicho)
    {
        pBicho = _pBicho;
        BuscaToken();
    }
    //-----------------------------------------------------------------------------
    public void SetBicho(string pszToken)
    {
        szToken = pszToken;
        BuscaPuntero();
    }
    //-----------------------------------------------------------------------------
    public void SetToken(string pszToken)
    {
        szToken = pszToken;
    }
    //-----------------------------------------------------------------------------
    public bool EsIgualA(TBichoToken pBichoToken)
    {
        bool res = true;

        if (pBicho == null || pBichoToken.pBicho == null)
        {
            res = Base.EqualString(szToken, pBichoToken.szToken);
        }
        else
        {
            res = (pBicho == pBichoToken.pBicho);
        }

        return res;
    }
    //-----------------------------------------------------------------------------
    public void BorraVars()
    {
        pBicho = null;
        szToken = "";
    }
    //-----------------------------------------------------------------------------
    //-----------------------------------------------------------------------------
    public static void LeerBichoTokenDesdeMsb(CMsb pMsb, TBichoToken pBT)
    {
        if (pMsb != null)
        {
            pBT.szToken = pMsb.GetStr();
        }
    }
    //-----------------------------------------------------------------------------
};
