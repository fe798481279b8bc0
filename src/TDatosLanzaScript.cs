/// <summary>
/// Holds the data for launching a script: the script number (uint.MaxValue until assigned), a group
/// member, a keep-previous flag and an optional parameter block. CopyFrom copies the member's
/// contents but shares the parameter reference, and Serialise writes the fields in a fixed order
/// for save and load.
/// </summary>
public class TDatosLanzaScript : ISavRWSerialise {
    public TDatosLanzaScript() {
        this.nScript = uint.MaxValue;
        this.bMantenerAntiguo = false;
        this.pParametros = null;
    }

    public int Serialise(ISavRW _pRW) {
        this.nScript = _pRW.savType(this.nScript);
        this.MiembroGS.Serialise(_pRW);
        this.bMantenerAntiguo = _pRW.savType(this.bMantenerAntiguo);
        this.MiembroGS.Serialise(_pRW);
        return 0;
    }

    public void CopyFrom(TDatosLanzaScript aSrc) {
        this.nScript = aSrc.nScript;
        this.MiembroGS.CopyFrom(aSrc.MiembroGS);
        this.bMantenerAntiguo = aSrc.bMantenerAntiguo;
        this.pParametros = aSrc.pParametros;
    }

    public uint nScript;
    public TMiembroGS MiembroGS = new TMiembroGS();
    public bool bMantenerAntiguo;
    public CDatoScript pParametros;
}
