/*
 * Reads the 16-byte background header from a file as four uints in order: width, height, palette
 * count and background data length.
 */
using UnityEngine;


public class TFicheroEscenarioFondoHeader
{
    public const int SIZE = 16;
    public uint width;
    public uint height;
	public uint nPalettes;
	public uint lenDatosFondo;

    public void LoadFrom(CFichero aFile)
    {
        width = aFile.ReadUint();
        height = aFile.ReadUint();
        nPalettes = aFile.ReadUint();
        lenDatosFondo = aFile.ReadUint();
    }
}
