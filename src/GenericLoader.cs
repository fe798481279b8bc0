using UnityEngine;

/// <summary>
/// First eight bytes of a sprite library: an id and a version number, each read as a uint.
/// </summary>
public class TGFRL_GenLibHeader
{
    public uint uId;                    // 4 bytes: Identificador (0x004c4647 =  'GFL\0' )
    public uint uVersion;	            // 4 bytes: Numero de version  (100)

    public void Read(ByteBufferParser aParser)
    {
        uId = aParser.ReadUint();
        uVersion = aParser.ReadUint();
    }
    /// <summary>
    /// Size in the file, which is not the size of the C# object: 8 bytes.
    /// </summary>
    public static int SizeOf()
    {
        return sizeof(uint) //unsigned int uId;	
               + sizeof(uint); // unsigned int uVersion;	       
    }
}


public class TGFRL_EntryDesc_v100
{
    public uint uTamEntry;             // 4 bytes: Tamaño de la estructura que se lee */

    public void Read(ByteBufferParser aParser)
    {
        uTamEntry = aParser.ReadUint();
    }
    /// <summary>
    /// Size in the file: 4 bytes.
    /// </summary>
    public static int SizeOf()
    {
        /* Estructura serializada */
        return sizeof(uint); //unsigned int uTamEntry;             /* 4 bytes: Tamaño de la estructura que se lee */
    }
}


/// <summary>
/// Common chunk header: a 32-byte name, then the offset and size. Read order must match the file
/// layout.
/// </summary>
public class TGFRL_GenChunkHeader
{
    public string sName = "";               // 32 bytes: Nombre del objeto para identificacion
    public uint uOffset;               // 4 bytes: Desplazamiento a los datos de la imagen
    public uint uSize;                 // 4 bytes: Tamaño ocupado por este objeto (solo igual que la imagen
                                       // si el objeto no tiene datos auxiliares.

    public virtual void Read(ByteBufferParser aParser)
    {
        sName = aParser.ReadString(32);
        uOffset = aParser.ReadUint();
        uSize = aParser.ReadUint();
    }
    /// <summary>
    /// 32 + 4 + 4 = 40 bytes in the file.
    /// </summary>
    public static int SizeOf()
    {
        return 32 + sizeof(uint) + sizeof(uint); // serialized
    }
}


/*--------------------------------------------------------------------------*/
/* TGFRL_BitmapChunkHeader_v100                                             */
/*                                                                          */
/* Descripcion  : Bitmap de la cabecera de descripcion de imagen            */
/* Restricciones: Version 100  desde 21/04/99                                */
/*--------------------------------------------------------------------------*/
public class TGFRL_BitmapChunkHeader_v100 : TGFRL_GenChunkHeader
{
    public int iPal;               // 4 bytes: Indice en la tabla de paletas
    public uint uFlags;             // 4 bytes: Información adicional sobre la imagen
    public uint uSizeX;             // 4 bytes: Alto y ancho de la imagen
    public uint uSizeY;             // 4 bytes:
    public int iHotX;               // 4 bytes: Hot point de la imagen (para rotaciones y giros)
    public int iHotY;               // 4 bytes:

    /// <summary>
    /// The base fields come first in the file, so base.Read must run before the fields added here.
    /// </summary>
    public override void Read(ByteBufferParser aParser)
    {
        base.Read(aParser);
        iPal = aParser.ReadInt();
        uFlags = aParser.ReadUint();
        uSizeX = aParser.ReadUint();
        uSizeY = aParser.ReadUint();
        iHotX = aParser.ReadInt();
        iHotY = aParser.ReadInt();
    }

    /// <summary>
    /// 40 + 6 * 4 = 64 bytes. Declared with "new" so it hides the base version; it does not
    /// override it.
    /// </summary>
    public static new int SizeOf() // size serializado
    {
        return TGFRL_GenChunkHeader.SizeOf() + sizeof(int) + sizeof(uint) + sizeof(uint) + sizeof(uint) + sizeof(int) + sizeof(int);
    }
}


/*--------------------------------------------------------------------------*/
/* TGFRL_PalChunkHeader_v100                                                */
/*                                                                          */
/* Descripcion  : Cabecera de paleta                                        */
/* Restricciones: Version 100  desde 16/04/99                               */
/*--------------------------------------------------------------------------*/
public class TGFRL_PalChunkHeader_v100 : TGFRL_GenChunkHeader
{
    public uint uNumColors;            // 4 bytes: Numero de colores significativos en la paleta

    public override void Read(ByteBufferParser aParser)
    {
        base.Read(aParser);
        uNumColors = aParser.ReadUint();
    }

    /// <summary>
    /// 40 + 4 = 44 bytes.
    /// </summary>
    public static new int SizeOf() // serialized size
    {
        return TGFRL_GenChunkHeader.SizeOf() + sizeof(uint);
    }
}


/*--------------------------------------------------------------------------*/
/* TGFRL_LibHeader_v100                                                     */
/*                                                                          */
/* Descripcion  : Cabecera de la libreria de sprites                        */
/* Restricciones: Version 100  desde 16/04/99                               */
/*--------------------------------------------------------------------------*/
public class TGFRL_LibHeader_v100
{
    public TGFRL_GenLibHeader GenLibHeader = new TGFRL_GenLibHeader();    // Cabecera // TGA:Nuevo Tamaño obligado por GRPH (size estructura + 1)
    public uint uNumBitmapEntries;    // 4 bytes: Cantidad de cabeceras de imagen de este fichero
    public uint uNumPalEntries;       // 4 bytes: Cantidad de cabeceras de paletas
    public TGFRL_EntryDesc_v100 DescBitmap = new TGFRL_EntryDesc_v100(); // Bitmap / Región
    public TGFRL_EntryDesc_v100 DescPal = new TGFRL_EntryDesc_v100();    // Paleta

    /// <summary>
    /// Reads id and version, then the bitmap and palette counts, then the two entry descriptors;
    /// this order must not change.
    /// </summary>
    public void Read(ByteBufferParser aParser)
    {
        GenLibHeader.Read(aParser);
        uNumBitmapEntries = aParser.ReadUint();
        uNumPalEntries = aParser.ReadUint();
        DescBitmap.Read(aParser);
        DescPal.Read(aParser);
    }

    /// <summary>
    /// 8 + 4 + 4 + 4 + 4 = 24 bytes.
    /// </summary>
    public static int SizeOf() // size serializado
    {
        int s = 0
                 + TGFRL_GenLibHeader.SizeOf() // unsigned int uId; unsigned int uVersion;
                 + sizeof(uint) //unsigned int uNumBitmapEntries;    
                 + sizeof(uint) // unsigned int uNumPalEntries + ...
                 + TGFRL_EntryDesc_v100.SizeOf() // unsigned int uTamEntry
                 + TGFRL_EntryDesc_v100.SizeOf(); // unsigned int uTamEntry
        return s;
    }
}
