/*
 * Reads one volume record from a file in order: flag bits, side count, position x, y, z floats,
 * then data offset and size.
 */
using UnityEngine;

//Tiene que ser byte alineado
public class TFicheroEscenarioVolumenInfo
{
    /// <summary>
    /// Bit flags tested against uFlags.
    /// </summary>
    public const uint FLAG_HIDDEN = (1u << 0);
    public const uint FLAG_CONCAVE = (1u << 1);
    public const uint FLAG_CAPTILTED = (1u << 2);

    public uint uFlags;
	public uint nLados;
	public TVector3 vPos;

	public int iOffsetDatos;
	public int iSizeDatos;

    public void LoadFrom(CFichero aFile)
    {
        uFlags = aFile.ReadUint();
        nLados = aFile.ReadUint();
        vPos.x = aFile.ReadFloat();
        vPos.y = aFile.ReadFloat();
        vPos.z = aFile.ReadFloat();
        iOffsetDatos = aFile.ReadInt();
        iSizeDatos = aFile.ReadInt();
    }
}
