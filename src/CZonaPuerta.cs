/// <summary>
/// A door zone: a cylinder collision volume placed at a position in a map (escenario), plus a list
/// of creatures registered as touching it. Init looks up the map by id through the global world and
/// finds the sector containing the position. BichoEnContacto adds a creature once, BorraListaBichos
/// empties the list, and HayAlguien reports whether the list has any entry. One shared iterator
/// walks the list for both the membership check and the clearing, and it is ended after each walk.
/// </summary>
public class CZonaPuerta : ISavRWSerialise {

    public CZonaPuerta() {
        m_bIsOk = false;
        m_pSector = null;
    }
    public int Init(int _iEscenario, TVector3 _tPos, float _fRadio, float _fAltura, int _iId) {
        CMapa pMapa = Globals.g_pMundo.GetMapaSectoresById(_iEscenario);
        m_pSector = pMapa.FindSector3D(_tPos);
        m_Posicion = _tPos;
        m_iEscenario = _iEscenario;
        m_iId = _iId;
        // Only a return of exactly 1 from the cylinder Init counts as failure; any other value
        // marks the zone ok.
        if (m_VolColision.Init(_fAltura, _fRadio) != 1) m_bIsOk = true;
        return m_bIsOk ? 0 : 1;
    }
    public void End() {
        if (m_bIsOk) m_bIsOk = false;
    }
    public bool IsOk() { return m_bIsOk; }
    public int GetEscenario() { return m_iEscenario; }
    public int GetId() { return m_iId; }
    public TVector3 GetPosicion() { return m_Posicion; }
    public CVolColision GetVolColision() { return m_VolColision; }
    public TSector GetSector() { return m_pSector; }

    public void BichoEnContacto(CBicho _pBicho) {
        // Duplicates are found by reference identity, so each creature appears at most once; the
        // check walks the whole list.
        if (!bicho_esta_en_zona(_pBicho)) m_Bichos.InsUltimo(_pBicho);
    }
    public void BorraListaBichos() {
        // Starting from the list head, BorraAct removes entries until the iterator reports the
        // end.
        m_CBicho_Iter.Set(m_Bichos, true);
        while (!m_CBicho_Iter.IsAtEnd) m_CBicho_Iter.BorraAct();
        m_CBicho_Iter.End();
    }
    public bool HayAlguien() {
        if (m_Bichos.Cuenta() == 0) return false;
        return true;
    }
    public CLinkedListPtr<CBicho> GetListaBichos() { return m_Bichos; }

    public int Serialise(ISavRW _pRW) {
        // Fields go in a fixed order that writing and reading must share; the creature list and
        // the sector go through the save system's pointer calls.
        m_bIsOk = _pRW.savType(m_bIsOk);
        m_iId = _pRW.savType(m_iId);
        m_Posicion = _pRW.savType(m_Posicion);
        m_iEscenario = _pRW.savType(m_iEscenario);
        m_VolColision.Serialise(_pRW);
        _pRW.SavSerialisePtrList(m_Bichos);
        m_pSector = _pRW.savPtr(m_pSector);
        return 0;
    }
    private bool bicho_esta_en_zona(CBicho _pBicho) {
        bool bIsInContact = false;
        m_CBicho_Iter.Set(m_Bichos, true);
        while (!bIsInContact && !m_CBicho_Iter.IsAtEnd) {
            CBicho pBicho = (CBicho)m_CBicho_Iter;
            // The walk stops at the first entry that is the same object.
            bIsInContact = ReferenceEquals(_pBicho, pBicho);
            m_CBicho_Iter++;
        }
        m_CBicho_Iter.End();
        return bIsInContact;
    }

    private bool m_bIsOk;
    private int m_iId;
    private TVector3 m_Posicion;
    private int m_iEscenario;
    private TSector m_pSector;
    private CVolColisionCilindro m_VolColision = new CVolColisionCilindro();
    private CLinkedListPtr<CBicho> m_Bichos = new CLinkedListPtr<CBicho>();
    private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();
}
