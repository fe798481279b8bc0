/// <summary>
/// Capacity, occupancy and entry flags of a hideout, plus the visible-history list of admitted
/// bichos with their countdowns; CComporEscondite fills it in Init, registers it as special info
/// and saves it. GetNumSitiosLibres subtracts occupancy from capacity, so 3 places with 1 inside
/// gives 2. GetListaBichosEscondidos forwards to pEscondite, which must be linked first and is not
/// part of Serialise's fixed field order.
/// </summary>
public class TInfoEscondite
{

    #region Interface
    public uint GetMaxNumPlazas()
    { return ucuantoscaben; }

    public uint GetNumSitiosLibres()
    {return ucuantoscaben - ucuantoshay; }

    public bool EsParaCanijos()
    { return bsolocanijos; }

    public bool HayQueAgacharse()
    { return bhayqueagacharse; }

    public CLinkedList<TItemHistorial> GetBichosVisibles()
    { return BichosVisibles; }

    public CLinkedListPtr<TInfoBichoEscondido> GetListaBichosEscondidos()
    { return pEscondite.GetListaBichosEscondidos(); }
    #endregion

    public int Serialise(ISavRW _pRW)
    {
        ucuantoscaben = _pRW.savType(ucuantoscaben);
        ucuantoshay = _pRW.savType(ucuantoshay);
        bsolocanijos = _pRW.savType(bsolocanijos);
        bCuadricula = _pRW.savType(bCuadricula);
        bhayqueagacharse = _pRW.savType(bhayqueagacharse);
        _pRW.SavSerialiseList(BichosVisibles);
        return 0;
    }

    #region Campos
    public uint ucuantoscaben;
    public uint ucuantoshay;

    public bool bsolocanijos;
    public bool bCuadricula;
    public bool bhayqueagacharse;

    public CLinkedList<TItemHistorial> BichosVisibles = new CLinkedList<TItemHistorial>();			// De los que están dentro del edificio, los que están visibles.
    public CEscondite pEscondite = null;
    #endregion

    public class TItemHistorial : ISavRWSerialise
    {
        public CBicho pBicho;
        public uint uTiempoVisible;
        public int Serialise(ISavRW _pRW)
        {
            pBicho = _pRW.savPtr(pBicho);
            uTiempoVisible = _pRW.savType(uTiempoVisible);
            return 0;
        }
    }



}
