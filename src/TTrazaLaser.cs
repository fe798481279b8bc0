//-- Para saber entre qué bichos creamos traza laser

public class TTrazaLaser : ISavRWSerialise {
  public CBicho pBichoOrigen;
  public CBicho pBichoDestino;
  public CDummy pDummyDestino;
  public uint uTCL;

  public TTrazaLaser() {
    pBichoOrigen = null;
    pBichoDestino = null;
    pDummyDestino = null;
  }

  /// <summary>
  /// Active only while the origin is alive, its view is on and shown, and the target is among what
  /// that view is seeing now.
  /// </summary>
  public bool EstaActiva() {
    bool bActiva = false;
    if(pBichoOrigen != null) if(!pBichoOrigen.EstaMuerto()) {
      CVista pVista = pBichoOrigen.GetVista();
      if(pVista != null && pVista.EstaActiva()) {
        CDynamicSet<TBichoViendose> setBichosViendose = pVista.GetConjuntoBichosViendose();
        CDynamicSet<TDummyViendose> setDummysViendose = pVista.GetConjuntoDummysViendose();
        if(setBichosViendose.Cuenta() != 0 || setDummysViendose.Cuenta() != 0) {
          CEscenarioMundoVisual pEmv = Globals.g_pMundo.GetDescEscenario(pBichoOrigen.m_nEscenario).GetEmv(); // GETINDICEESCENARIO -->> IMPORTANTISIMO BUSCAR EL EMV EN FUNCION DE EL ESCENARIO REAL (SI NO ALGUNOS LAZERS SE VEN Y OTROS NO Y VICE-VERSA)
          if(pEmv != null) {
            if(pEmv.TeEstaVisualizandoAlgunVisor() || (pEmv.GetEMVPadre() != null && pEmv.GetEMVPadre().TeEstaVisualizandoAlgunVisor())) {
              //-- Se ve el escenario visual en el que estoy, activo traza
              for(int i = 0; i < setBichosViendose.Cuenta() && !bActiva; ++i) {
                // The extra null check stops a null target matching a null entry in the seen set.
                bActiva = (setBichosViendose.GetpElem(i).pBicho == pBichoDestino && pBichoDestino != null);
              }
              for(int i = 0; i < setDummysViendose.Cuenta() && !bActiva; ++i) {
                bActiva = (setDummysViendose.GetpElem(i).pDummy == pDummyDestino && pDummyDestino != null);
              }
            }
          }
        }
      }
    }
    return bActiva;
  }
  //<Serialisation>
  public int Serialise(ISavRW _pRW) {
    // The field order is the file format: origin, character target, marker target, then colour
    // type.
    pBichoOrigen = _pRW.savPtr(pBichoOrigen);
    pBichoDestino = _pRW.savPtr(pBichoDestino);
    pDummyDestino = _pRW.savPtr(pDummyDestino);
    uTCL = _pRW.savType(uTCL);
    return 0;
  }
  //</Serialisation>
}
