///////////////////////////////////////////////////////////////////////////////
//
// CPreCalcOido
//
///////////////////////////////////////////////////////////////////////////////
public class CPreCalcOido : ISavRWSerialise
{
  /// <summary>
  /// Markers stored for each scenario: no active sound, a sound local to that scenario, or a global
  /// sound heard everywhere.
  /// </summary>
  private const byte PCO_NULO = 0;
  private const byte PCO_SONIDO_LOCAL = 1;
  private const byte PCO_SONIDO_GLOBAL = 2;
  
  private bool m_bOk;  // flag para saber si se ha inicializado la clase

  // Datos genéricos del pre calculo
  private byte[] m_pabSonidosEnEscenario;
  /// <summary>
  /// Length of m_pabSonidosEnEscenario; scenario indices taken from sectors must be below it.
  /// </summary>
  private int m_iNumEscenarios;
  
  private CLinkedListPtrIterator<TSonLog> m_ListaSonidosActivos_Iter = new CLinkedListPtrIterator<TSonLog>(); // iterador interno para moverse por la lista de sonidos activos
  
  //-----------------------------------------------------------------------------
  // CPreCalcOido
  //--------------
  public CPreCalcOido()
  {
    m_bOk = false;
  }

  //-----------------------------------------------------------------------------
  // Init
  //--------------
  public int Init(uint uNumEscenarios)
  {
    int iResult = 0; // todo correcto por defecto

    End();
    BorraVars();

    // Chequeamos los parámetro recibidos
    iResult = (uNumEscenarios > 0) ? 0 : 1;

    // Zero scenarios makes Init fail with 1 and leaves the object not ready.
    if(iResult == 0) {
      m_iNumEscenarios = (int)uNumEscenarios;
      m_pabSonidosEnEscenario = new byte[uNumEscenarios];
      iResult = ((m_pabSonidosEnEscenario) != null) ? 0 : 1;
    }
    
    m_bOk = (iResult == 0);

    return iResult;
  }

  //-----------------------------------------------------------------------------
  // End
  //--------------
  public void End()
  {
    if (IsOk()) {
      LiberaVars();
      m_bOk = false;
    }
  }

  //-----------------------------------------------------------------------------
  // IsOk
  //-------
  public bool IsOk()
  {
    return m_bOk;
  }

  //-----------------------------------------------------------------------------
  // PreCalcDatosEscenarios
  //------------------------
  public void PreCalcDatosEscenarios(CLinkedListPtr<TSonLog> ListaSonidosActivos) {
    // Primero inicializamos todos los escenarios
    for(int iEsc = 0 ; iEsc < m_iNumEscenarios ; iEsc++) {
      // Every scenario starts silent, so scenarios with no current sound stay at PCO_NULO.
      m_pabSonidosEnEscenario[iEsc] = PCO_NULO;
    }
    // Procesamos e inicializamos desde el inicio de la lista
    m_ListaSonidosActivos_Iter.Set(ListaSonidosActivos);
    bool bTerminado = false;
    while((!m_ListaSonidosActivos_Iter.IsAtEnd)&&(!bTerminado)) {
      TSonLog pSonLog = (TSonLog)m_ListaSonidosActivos_Iter;
      // One global sound marks every scenario and ends the walk, because later marks would not
      // change what HayQueCalcularOidoBicho reads: it only tests for nonzero.
      if(pSonLog.SonidoGlobal()) {
        for(int iEsc = 0 ; iEsc < m_iNumEscenarios ; iEsc++) {
          m_pabSonidosEnEscenario[iEsc] = PCO_SONIDO_GLOBAL;
        }
        bTerminado = true;
      } else {
        // A local sound marks only the scenario of its own sector, so sounds that are not global
        // must have a sector.
        m_pabSonidosEnEscenario[pSonLog.pSector.GetIndiceEscenario()] = PCO_SONIDO_LOCAL;
      }
      m_ListaSonidosActivos_Iter++;
    }
    m_ListaSonidosActivos_Iter.End();
  }
  
  //-----------------------------------------------------------------------------
  // HayQueCalcularOidoBicho
  //-------------------------
  public bool HayQueCalcularOidoBicho(CBicho pBicho, ref CBicho ppParamBichoConSector) {
    bool bResult = false;

    // Calculamos el bicho.
    if(pBicho.GetSector() != null) {
      // Uses the creature itself when it has a sector, otherwise the creature from
      // GetBichoHabitaculoEnElQueEsta. With neither, the ref argument keeps the value passed in.
      ppParamBichoConSector = pBicho;
    } else if(pBicho.GetBichoHabitaculoEnElQueEsta() != null) {
      ppParamBichoConSector = pBicho.GetBichoHabitaculoEnElQueEsta();
    }

    // Comprobamos si tiene sector correcto y está activo el oido
    if((ppParamBichoConSector != null) && (ppParamBichoConSector.GetSector() != null) && (ppParamBichoConSector.GetOido() != null) && (ppParamBichoConSector.GetOido().EstaActivo())) {
      // Miramos si hay algún sonido en su escenario o es un sonido global
      bResult = m_pabSonidosEnEscenario[ppParamBichoConSector.m_nEscenario] != PCO_NULO;
    } else {
      // No tiene sector, no se actualiza
      bResult = false;
    }

    // True only when that creature has a sector and active hearing and its scenario holds a local
    // or a global sound.
    return bResult;
  }
  //-----------------------------------------------------------------------------
  // HayQueCalcularOidoBicho
  //-------------------------
  public bool HayQueCalcularOidoBicho(CBicho pBicho) {
    CBicho pDummyBicho = null;
    // Shorter form for callers that do not need to know which creature supplied the sector.
    return HayQueCalcularOidoBicho(pBicho, ref pDummyBicho);
  }
  
  //-----------------------------------------------------------------------------
  // Serialise
  //-------
  public int Serialise(ISavRW _pRW)
  {
    if (_pRW.IsReading())
    {
      BorraVars();
    }

    // Array contents are stored only when the object was ready. On read, BorraVars has already
    // emptied the object, so loading a not-ready state leaves it empty.
    m_bOk = _pRW.savType(m_bOk);
    if (m_bOk)
    {
      m_iNumEscenarios = _pRW.savType(m_iNumEscenarios);
      m_pabSonidosEnEscenario = _pRW.savStandardSerialise(m_pabSonidosEnEscenario);
    }

    return 0;
  }

  //-----------------------------------------------------------------------------
  // BorraVars
  //-----------
  private void BorraVars() {
    m_pabSonidosEnEscenario = null;
    m_iNumEscenarios = 0;
  }
  
  //-----------------------------------------------------------------------------
  // LiberaVars
  //------------
  private void LiberaVars() {
    m_pabSonidosEnEscenario = null;
  }
}
