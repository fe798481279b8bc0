/// <summary>
/// Ampolla and dose counts, saved in that order; the inventory count reports ampollas only, not
/// doses.
/// </summary>
public class TInfoAmpolla : IInventoryItem
{
    public uint uNumAmpollas;

    public uint uNumDosis;

    public int Serialise(ISavRW _pRW)
    {
        this.uNumAmpollas = _pRW.savType(this.uNumAmpollas);
        this.uNumDosis = _pRW.savType(this.uNumDosis);
        return 0;
    }

    public uint GetInventoryCount()
    {
        return this.uNumAmpollas;
    }
}
