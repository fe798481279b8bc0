/// <summary>
/// Grenade inventory record (CComporGranada's info special). The inventory count is the saved
/// number of grenades.
/// </summary>
public class TInfoGranada : IInventoryItem
{
    public uint uNumeroGranadas;

    public int Serialise(ISavRW _pRW)
    {
        uNumeroGranadas = _pRW.savType(uNumeroGranadas);

        return (0);
    }

    public uint GetInventoryCount()
    {
        return (uNumeroGranadas);
    }
}
