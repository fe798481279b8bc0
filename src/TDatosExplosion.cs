/*
 * Plain data describing an explosion's current extent, place, type and creator. Serialise writes
 * the fields in a fixed order, and CopyFrom copies the sector and creature as shared references.
 */
using UnityEngine;

public class TDatosExplosion
{
    public float fRadio;
    public float fAltura;
    public TVector3 Posicion;
    public TSector pSector;
    public CBicho pBicho;
    public TTipoExplosion TipoExplosion;

    public int Serialise(ISavRW _pRW)
    {
        fRadio = _pRW.savType(fRadio);
        fAltura = _pRW.savType(fAltura);
        Posicion = _pRW.savType(Posicion);
        pSector = _pRW.savPtr(pSector);
        pBicho = _pRW.savPtr(pBicho);
        // The type is stored as a byte, so its value must fit in 0 to 255 to come back unchanged.
        TipoExplosion = (TTipoExplosion)_pRW.savType((byte)TipoExplosion);
        return 0;
    }
    public void CopyFrom(TDatosExplosion aSrc)
    {
        fRadio = aSrc.fRadio;
        fAltura = aSrc.fAltura;
        Posicion = aSrc.Posicion;
        pSector = aSrc.pSector;
        pBicho = aSrc.pBicho;
        TipoExplosion = aSrc.TipoExplosion;
    }
}
