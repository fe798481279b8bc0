/*
 * Polygon whose queries return zeros and whose setters, Init and MakeNormal do nothing; MakeNormal
 * leaves vNorm exactly as the caller passed it.
 */
using System;

public class CPoligono3d
{
    public int Init(uint uNumVert, int iMaterial, CPoligono3dMemoryProvider pMemProvider) { return 0; }
    public void End() { }

    public bool IsOk() => true;

    public uint GetNumVertices() => 0;

    public int GetMaterial() => 0;
    public Int16 GetVertice(uint uVertice) => 0;

    public TVector2 GetTextura(uint uVertice) => TVector2.Zero;
    public void CambiaTextura(uint uVertice, TVector2 vTextura) { }

    public void MakeNormal(ref TVector3 vNorm, TVector3 v0, TVector3 v1, TVector3 v2) { }
}
