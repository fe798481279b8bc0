/// <summary>
/// Tracks the transfer currently running on each sector; a sector holds at most one, and the
/// sector's own pointer is the record of which one.
/// </summary>
public class CGestorTransfers : ISavRWSerialise {
  private CLinkedListPtr<CBicho> m_ListaTransfers = new CLinkedListPtr<CBicho>();

  CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();

  private bool m_bOk;

  public CGestorTransfers() {
    m_bOk = false;
  }
  public int Init() {
    int iRes = 1;
    if(m_ListaTransfers.Init() == 0) {
      m_bOk = true;
      iRes = 0;
    }
    return iRes;
  }
  public void End() {
    if(IsOk()){
      LiberaVars();
      m_bOk = false;
    }
  }
  public bool IsOk() {
    return m_bOk;
  }

#region metodos nuevos
  /// <summary>
  /// Refuses a transfer whose sector is null or already has one; the sector is marked only after
  /// the list insert succeeds, so the list and the sector marks stay in step.
  /// </summary>
  public bool ActivaTransfer(CBicho pTransfer){
    bool bRes = false;
    if(pTransfer != null) {
      if(pTransfer.GetSector() != null && pTransfer.GetSector().GetpTransfer() == null) { 
        if(m_ListaTransfers.Inserta(pTransfer)) { // hay que añadir a la lista de transfers que hay en curso
          pTransfer.GetSector().SetTransfer(pTransfer); // marca el sector para que entienda que está siendo transferido
          bRes = true;
        }
      }
    }
    return bRes;
  }
  /// <summary>
  /// Removes the transfer only if its sector points back to it, and the first match ends the
  /// search.
  /// </summary>
  public bool DesactivaTransfer(CBicho pTransfer) {
    bool bRes = false;
    m_CBicho_Iter.Set(m_ListaTransfers, true);
    if(pTransfer != null) {
      if(pTransfer.GetSector() != null && pTransfer.GetSector().GetpTransfer() == pTransfer) {
        while(!m_CBicho_Iter.IsAtEnd && !bRes) {
          if((CBicho)m_CBicho_Iter == pTransfer) {
            // The path change is processed before the sector mark is cleared and the entry is
            // removed from the list.
            PathManager.PM_ProcessChange_TransferOff(pTransfer); // esto sirve para que los enemigos vuelvan a pensar SOLO si están esperando a moverse por un Transfer (si no están esperando a moverse por un Transfer no hacemos este método evidentemente)
            pTransfer.GetSector().SetTransfer(null);
            m_CBicho_Iter.BorraAct();
            bRes = true;
          } else {
            ++m_CBicho_Iter;
          }
        }
      }
    }
    m_CBicho_Iter.End();
    return bRes;
  }
#endregion metodos nuevos

  /// <summary>
  /// Sector marks are not saved themselves; after loading they are rebuilt from the restored list.
  /// </summary>
  public int miSav(ISavRW _pRW) {
    if (_pRW.IsReading()) {
      m_CBicho_Iter.Set(m_ListaTransfers, true);
      while(!m_CBicho_Iter.IsAtEnd) {
        CBicho pCon = (CBicho)m_CBicho_Iter;
        if (pCon != null && pCon.GetSector() != null) {
          pCon.GetSector().SetTransfer(pCon);
        }
        m_CBicho_Iter++;
      }
      m_CBicho_Iter.End();
    }
    return 0;
  }
  public int Serialise(ISavRW _pRW) {
    if(_pRW.IsReading()) {
      BorraVars();
    }
    // When the saved flag is false, the list is neither read nor written, so the file holds only
    // the flag.
    m_bOk = _pRW.savType(m_bOk);
    if(m_bOk) {
      _pRW.SavSerialisePtrList(m_ListaTransfers);
      miSav(_pRW);
    }
    return 0;
  }
  
  private void VaciaListaTransfers() {
    m_ListaTransfers.End();
  }

  private void BorraVars() {
  }
  private void LiberaVars() {
    VaciaListaTransfers();
  }
  
  
} //-- End of class CGestorTransfers
