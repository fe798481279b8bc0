/// <summary>
/// Plain record for a dangerous zone: id, map, position, sector, radius and height. Serialise saves
/// and restores these in one fixed order, with the sector going through savPtr.
/// </summary>
public class TZonaPeligrosa : ISavRWSerialise {
    public int iId;
    public int iEscenario;
    public TVector3 vPos;
    public TSector pSector;
    public float fRadio;
    public float fAltura;
    public TZonaPeligrosa() {
        pSector = null;
    }

    public int Serialise(ISavRW _pRW) {
        iId = _pRW.savType(iId);
        iEscenario = _pRW.savType(iEscenario);
        vPos = _pRW.savType(vPos);
        pSector = _pRW.savPtr(pSector);
        fRadio = _pRW.savType(fRadio);
        fAltura = _pRW.savType(fAltura);
        return 0;
    }
}
