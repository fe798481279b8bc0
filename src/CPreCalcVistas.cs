/*
 * Works out once per pass which visibility flags are present in each scenario and which scenarios
 * are being drawn, so each creature's view check becomes a bit test. PreCalcFlagsEscenarios must
 * run first: it clears each scenario's bit array and adds, with OR, the flags of each visible
 * creature in its own scenario. If that creature's dummy is visible for views, the flags also go
 * into the dummy's scenario. HayQueCalcularVistaBicho then asks whether any flag the creature's
 * view looks for is present where the creature is rendered. HayQueMoverVistaBicho also returns
 * true for any creature in a scenario being drawn.
 */
using System.Collections.Generic;
///////////////////////////////////////////////////////////////////////////////
//
// CPreCalcVistas
//
///////////////////////////////////////////////////////////////////////////////
public class CPreCalcVistas : ISavRWSerialise
{
  private bool m_bOk;  // flag para saber si se ha inicializado la clase

  // Datos genéricos del pre calculo
  private CBitArray[] m_paFlagsEscenario;
  private int m_iNumEscenarios;   // número de escenarios que tenemos   
  /// <summary>
  /// For each scenario, whether it was being drawn at the last precalculation.
  /// </summary>
  private bool[] m_pabEscPintandose;

  //-----------------------------------------------------------------------------
  // CPreCalcVistas
  //--------------
  public CPreCalcVistas()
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

    if(iResult == 0) {
      m_iNumEscenarios = (int)uNumEscenarios;
      // PreCalcFlagsEscenarios calls ClearAll on every element, so each entry must hold a bit
      // array.
      m_paFlagsEscenario = Arrays.NewArray<CBitArray>(uNumEscenarios);
      m_pabEscPintandose = new bool[uNumEscenarios];
      iResult = ((m_paFlagsEscenario) != null) ? 0 : 1;
      for(int i = 0 ; i < m_iNumEscenarios ; i++) {
        m_pabEscPintandose[i] = false;
      }            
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
  // PreCalcFlagsEscenarios
  //------------------------
  public void PreCalcFlagsEscenarios(CLinkedListPtrPlus<CBicho> BichosVisibles) {
    // Primero inicializamos todos los bitarray
    for(int iEsc = 0 ; iEsc < m_iNumEscenarios ; iEsc++) {
      m_paFlagsEscenario[iEsc].ClearAll();
    }
    for(LinkedListNode<CBicho> node=BichosVisibles.realList.First; node!=null; node=node.Next)
    {
      CBicho pBicho = node.Value;
      CBitArray pBicho_FlagsVisibilidad = pBicho.m_FlagsVisibilidad;
      // Marcamos los flags del bicho en su escenario
      m_paFlagsEscenario[pBicho.m_nEscenario].Set(pBicho_FlagsVisibilidad);
      // Comprobamos si esta activo su dummy, pintamos su dummy_visual
      CDummy pBichoDummy = pBicho.m_pDummy;
      // A creature whose dummy is shown for views also counts in the dummy's scenario, so viewers
      // there can see it.
      if((pBichoDummy != null)&&(pBichoDummy.GetVisibleParaVista())) {
        m_paFlagsEscenario[pBichoDummy.GetEscenario()].Set(pBicho_FlagsVisibilidad);
      }
    }

    CGestorEscenarios pGestorEscenarios = Globals.g_pMundo.GetGestorEscenarios();
    for(int iEsc = 0 ; iEsc < m_iNumEscenarios ; iEsc++) {
      // Stored now so that HayQueMoverVistaBicho reads the drawing state from this pass.
      m_pabEscPintandose[iEsc] = pGestorEscenarios.GetDescEscenario(iEsc).EstaPintandoseActualmente();
    }            
  }
  
  //-----------------------------------------------------------------------------
  // HayQueCalcularVistaBicho
  //---------------------------
  public bool HayQueCalcularVistaBicho(CBicho pBicho) {
    CVista vista = pBicho.GetVista();
    if (vista.EstaActiva()) {
      // Comprobamos qué tiene el dummy por delante... (el que lo renderiza).
      CDummy pDummy = pBicho.GetDummy();
      // An active dummy renders the creature in another place, so that scenario's flags are used
      // instead of the creature's own. Example: view flags 0b0100 and scenario flags 0b0110 share
      // a bit, so the view is computed.
      if ((pDummy != null) && (pDummy.EstaActivo()))
      {
        return m_paFlagsEscenario[pDummy.GetEscenario()].IsAnySet(vista.GetFlagsAQuienVeo());
      } else {
        return m_paFlagsEscenario[pBicho.m_nEscenario].IsAnySet(vista.GetFlagsAQuienVeo());
      }
    } else {
      return false;
    }
  }
  
  //-----------------------------------------------------------------------------
  // HayQueMoverVistaBicho
  //------------------------
  public bool HayQueMoverVistaBicho(CBicho pBicho) {
    // In a scenario being drawn every view moves even with nothing to see; the bit test runs only
    // when the scenario is not being drawn.
    return m_pabEscPintandose[pBicho.m_nEscenario] || HayQueCalcularVistaBicho(pBicho);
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

    m_bOk = _pRW.savType(m_bOk);
    // Arrays are stored only when the object was ready; on read, BorraVars has already emptied the
    // object first.
    if (m_bOk)
    {
      m_iNumEscenarios = _pRW.savType(m_iNumEscenarios);
      m_paFlagsEscenario = _pRW.savSerialiseArray<CBitArray>(m_paFlagsEscenario);
      m_pabEscPintandose = _pRW.savStandardSerialise(m_pabEscPintandose);
    }

    return 0;
  }

  //-----------------------------------------------------------------------------
  // GetFlagsActivosEscenario
  //--------------------------
  public CBitArray GetFlagsActivosEscenario(int iEscenario) {
    return m_paFlagsEscenario[iEscenario];
  }
  
  //-----------------------------------------------------------------------------
  // BorraVars
  //-----------
  private void BorraVars() {
    m_paFlagsEscenario = null;
    m_pabEscPintandose = null;
    m_iNumEscenarios = 0;
  }

  //-----------------------------------------------------------------------------
  // LiberaVars
  //------------
  private void LiberaVars() {
    m_paFlagsEscenario = null;
    m_pabEscPintandose = null;
  }
}
