/*
 * Caches animation descriptions loaded from script files, keyed by file name. Load returns a
 * cached entry, or parses DATA\ANIMS\<name> through the global script manager and fills a TInfoAn2
 * from its keys. The entry is added to the list only when parsing succeeds. UnLoad releases an
 * entry's bitmaps and library and drops it, so the next Load parses the file again. Every list
 * walk shares one iterator field, so each walk ends it before another starts.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

public class CAN2Manager
{
  private bool m_bOk;
  /// <summary>
  /// Used by find_info, UnLoad and dispose_vars. UnLoad calls find_info first, and find_info ends
  /// its walk before UnLoad sets the iterator again.
  /// </summary>
  private CLinkedListPtrIterator<TInfoAn2> m_TInfoAn2_Iter = new();
  private CLinkedListPtr<TInfoAn2> m_InfoList = new();

  public CAN2Manager() {
    m_InfoList = new CLinkedListPtr<TInfoAn2>();
    m_bOk=false;
  }
  /// <summary>
  /// Always returns 0. Calling it again first runs End, which empties the cache.
  /// </summary>
  public int Init() {
    End();
    reset_vars(); 
    m_bOk=true;
    if(!m_bOk) return(1);
    return(0);
  }
  public void End() {
    if(m_bOk) {
      dispose_vars();
      m_bOk=false;
    }
  }

  public bool IsOk()
  {
    return m_bOk;
  }

  public TInfoAn2 Load(string _pszFileName) {
  TInfoAn2 lpInfo;

    // A null result from register_info is returned as is and nothing is cached, so the next Load
    // for that name tries again.
    lpInfo=find_info(_pszFileName);
    if(lpInfo==null)
      lpInfo=register_info(_pszFileName);

    return(lpInfo);
  }
  public void UnLoad(string FileName) {
    TInfoAn2 an2 = find_info(FileName);

    if(an2 != null)
    {
      // Removes the entry from the cache so a later Load rereads the script; the graphics and
      // library reference are dropped first.
      for(uint i=0; i<an2.uNumSecuencias; i++)
        an2.apSecuencias[i].ResetBitmaps();

      Globals.g_pJuego.GetGestorLibreriasGRL().UnloadLib(an2.pszLibrary);
      an2.pLibrary = null;
      an2.pszLibrary = null;

      m_TInfoAn2_Iter.Set(m_InfoList);
      while(!m_TInfoAn2_Iter.IsAtEnd) {
        if((TInfoAn2)m_TInfoAn2_Iter==an2) {
          m_TInfoAn2_Iter.BorraAct();
          break;
        }
        m_TInfoAn2_Iter++;
      }
      m_TInfoAn2_Iter.End();
    }
  }

  private void reset_vars()
  {
  }
  private void dispose_vars() {
    m_TInfoAn2_Iter.Set(m_InfoList);
    // The loop has no separate advance step: each pass clears the current entry's references and
    // then removes it with BorraAct.
    while(!m_TInfoAn2_Iter.IsAtEnd) {
      ((TInfoAn2)m_TInfoAn2_Iter).pszLibrary = null;
      ((TInfoAn2)m_TInfoAn2_Iter).pszAn2File = null;
      ((TInfoAn2)m_TInfoAn2_Iter).apSecuencias = null;
      m_TInfoAn2_Iter.BorraAct();
    }
    m_TInfoAn2_Iter.End();
  }

  private TInfoAn2 find_info(string _pszFileName) {
    TInfoAn2 lpInfoAux=null;

    m_TInfoAn2_Iter.Set(m_InfoList);
    while(lpInfoAux==null && !m_TInfoAn2_Iter.IsAtEnd) {
      TInfoAn2 pLpAux = (TInfoAn2)m_TInfoAn2_Iter;
      // The loop stops at the first match, so a later entry with the same name is never returned.
      if(Base.stricmp(pLpAux.pszAn2File, _pszFileName)==0)
        lpInfoAux=pLpAux;
      m_TInfoAn2_Iter++;
    }
    m_TInfoAn2_Iter.End();

    return(lpInfoAux);
  }
  private TInfoAn2 register_info(string _pszFileName) {
    TInfoAn2 lpInfo=null;
    // For "door.an2" the script path is DATA\ANIMS\door.an2, while the entry keeps the bare name
    // as its key.
    string pszFullPathName = string.Format(CultureInfo.InvariantCulture, "{0}{1}", "DATA\\ANIMS\\", _pszFileName);
    CInfoCMsb pInfo;

    pInfo=Globals.g_pGestorCMsb.LoadMsbDesdeFichero(pszFullPathName, CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE);
    if(pInfo!=null) {
      CMsb lpMsb=pInfo.GetMsb();

      if(lpMsb!=null) {
        lpInfo=new TInfoAn2();
        fill_data_from_script(lpMsb,lpInfo);
        if(lpInfo.bOk==true) {
          lpInfo.pszAn2File=_pszFileName;
          m_InfoList.InsUltimo(lpInfo);  
        }
        else
          lpInfo=null;
      }

      // The script is released whether or not filling succeeded; only the extracted values stay in
      // the entry.
      Globals.g_pGestorCMsb.UnLoadMsb(pInfo);
    }
    return(lpInfo);
  }
  private void fill_data_from_script(CMsb _pData,TInfoAn2 _pInfo) {
    string lpszLibrary;
    CGraphicsResourceLibrary lpLib;

    // Starts as failed, so any early exit leaves the entry rejected: an empty LIBRERIA, an unknown
    // library, a missing or empty SECUENCIAS, or a failing sequence.
    _pInfo.bOk=false;
    lpszLibrary=_pData.FindKey("LIBRERIA")?.GetStr() ?? "";
    if(lpszLibrary.Length > 0) {
      CMsb lpSecuenciasData;

      lpLib=Globals.g_pJuego.GetGestorLibreriasGRL().GetLib(lpszLibrary);
      if(lpLib!=null && ((lpSecuenciasData = _pData.FindKey("SECUENCIAS"))!=null && lpSecuenciasData.GetNumIndexed()!=0)) {
        uint uNumSecuencias;
        CSeq2d[] lpSecuencias;

        uNumSecuencias=(uint)lpSecuenciasData.GetNumIndexed();
        lpSecuencias=Arrays.NewArray<CSeq2d>( uNumSecuencias);
        if(lpSecuencias!=null) {

          bool init_ok=true;
          // A sequence whose Init returns 1 stops the loop and fails the whole script; any other
          // return counts as success.
          for(uint i=0; init_ok && i<uNumSecuencias; i++)
            if(lpSecuencias[i].Init(lpSecuenciasData.GetByIndex((int)i),lpLib)!=1)
              init_ok=true;
            else
              init_ok=false;
          if(init_ok==true) {
            _pInfo.bOk=true;
            // VELAVANCE defaults to 1.0 and ALTURA_PEGOTES to 0. NO_SOPORTA_CURVA_AMBIENTE is
            // inverted, so the stored flag is true unless that key is set.
            _pInfo.fVelAvance=_pData.FindKeyedFloat("VELAVANCE",1.0f);
            _pInfo.bSoportaCurvaAmbiente=!_pData.FindKeyedBool("NO_SOPORTA_CURVA_AMBIENTE",false);
            _pInfo.pLibrary=lpLib;
            _pInfo.pszLibrary=lpszLibrary;
            _pInfo.uNumSecuencias=uNumSecuencias;
            _pInfo.apSecuencias=lpSecuencias;
            _pInfo.fAlturaPegotes=_pData.FindKeyedFloat("ALTURA_PEGOTES",0);
            // Each later key overrides the earlier ones: the default is 1, BLEND50 gives 3,
            // ADITIVO 5 and SUSTRACTIVO 2. With BLEND50 and SUSTRACTIVO both set the value is 2,
            // and BITMAPS_FONDO then ORs in 1024, giving 1026.
            _pInfo.uFlags =  1u;
            _pInfo.uFlags = _pData.FindKeyedBool("BLEND50",false) ? 3u : _pInfo.uFlags;
            _pInfo.uFlags = _pData.FindKeyedBool("ADITIVO",false) ? 5u : _pInfo.uFlags;
            _pInfo.uFlags = _pData.FindKeyedBool("SUSTRACTIVO",false) ? 2u : _pInfo.uFlags;
            _pInfo.uFlags |= (uint)(_pData.FindKeyedBool("BITMAPS_FONDO",false) ? 1024 : 0);
          }
          else
            lpSecuencias=null;
        }
      }
    }
  }
}
