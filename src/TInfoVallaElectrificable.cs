/// <summary>
/// Holds the cut and power state of a fence: two cut-position descriptors and four flags, each
/// exposed through a getter. GetNumPosicionesCortar returns 2, which matches the array length.
/// Serialise handles both descriptors and then the flags in a fixed order, so saving and loading
/// must follow the same sequence.
/// </summary>
public class TInfoVallaElectrificable
{
    public TDescriptorPosicion[] avDescPosCortar = Arrays.NewArray<TDescriptorPosicion>(2);
    public bool bSiendoCortada;
    public bool bCortada;
    public bool bElectrica;
    public bool bElectrificada;

    public bool Cortada() { return bCortada; }
    public bool SiendoCortada() { return bSiendoCortada; }
    public bool EsElectrica() { return bElectrica; }
    public bool EstaElectrificada() { return bElectrificada; }
    public TDescriptorPosicion[] GetPosicionesCortar()
    {
        return avDescPosCortar;
    }
    public uint GetNumPosicionesCortar() { return 2; }

    public int Serialise(ISavRW _pRW)
    {
        avDescPosCortar[0].Serialise(_pRW);
        avDescPosCortar[1].Serialise(_pRW);
        bSiendoCortada = _pRW.savType(bSiendoCortada);
        bCortada = _pRW.savType(bCortada);
        bElectrica = _pRW.savType(bElectrica);
        bElectrificada = _pRW.savType(bElectrificada);
        return (0);
    }
}
