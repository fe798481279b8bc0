/*
 * Reads one mask link record from a file in field order: volume index, type, the map rectangle as
 * x, y, w, h ints, then data offset and size.
 */
using UnityEngine;

public class TFicheroEscenarioLinkMascara
{
    public uint uIdxVolumen;
    public uint uTipo;
    public TRect rectMapa;
	public int iOffsetDatos;
	public int iSizeDatos;

    public void LoadFrom(CFichero aFile)
    {
        uIdxVolumen = aFile.ReadUint();
        uTipo = aFile.ReadUint();
        rectMapa.x = aFile.ReadInt();
        rectMapa.y = aFile.ReadInt();
        rectMapa.w = aFile.ReadInt();
        rectMapa.h = aFile.ReadInt();
        iOffsetDatos = aFile.ReadInt();
        iSizeDatos = aFile.ReadInt();
    }
}
