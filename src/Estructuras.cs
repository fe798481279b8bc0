/// <summary>
/// Three consecutive uints read in field order.
/// </summary>
public class THeader_Y64
{
    public uint uIdFichero;
    public uint uVersion;
    public uint uNumEscenarios;
    public void LoadFrom(CFichero aFile)
    {
        uIdFichero = aFile.ReadUint();
        uVersion = aFile.ReadUint();
        uNumEscenarios = aFile.ReadUint();
    }
}

public class TReferenciasEscenarios_Y64
{
    public string sNombreEscenario = "";
    public uint uPosicionEnFichero;
    public void LoadFrom(CFichero aFile)
    {
        // The scene name is a fixed 32-byte field, followed by its offset in the file.
        sNombreEscenario = aFile.ReadString(32);
        uPosicionEnFichero = aFile.ReadUint();
    }
}

public class TPaletasDescompresionYUV_Y64
{
    //paleta de descompresion de luminicencia
    //para cada valor de 256 -> resultado de 0 a 31
    public byte[] ucPaletasY = new byte[256];

    //paleta de descompresion de cromas
    //para cada valor de 32 -> resultado de 0 a 15

    public byte[] ucPaletaU = new byte[32];

    public byte[] ucPaletaV = new byte[32];
    /// <summary>
    /// Reads the three palettes as 256, 32 and 32 bytes, back to back. The results of the reads are
    /// not checked.
    /// </summary>
    public void LoadFrom(CFichero aFile)
    {
        aFile.Read(ucPaletasY, 256);
        aFile.Read(ucPaletaU, 32);
        aFile.Read(ucPaletaV, 32);
    }
}


// version con la que estaban todas las consolas menos DS
public class THeaderBitmapYUV_Y64_VER_1_0
{
    // nivel de zoom en el que esta este bitmap, 
    //0 - > el mismo tamaño que el original.
    //1 - > la mitad de pixeles del anterior.
    //2 - > la mitad de pixeles del anterior.
    public uint uNivelZoom;

    //ancho en pixeles, tiene que ser multiplo a 16
    public uint uAnchoPixels;

    //alto del bitmap, tambien tiene que ser multiplo a 16
    public uint uAltoPixels;
    public uint uNumBloques;
    public void LoadFrom1(CFichero aFile)
    {
        uNivelZoom = aFile.ReadUint();
        uAnchoPixels = aFile.ReadUint();
        uAltoPixels = aFile.ReadUint();
        uNumBloques = aFile.ReadUint();
    }
}

// version nueva que soporta los cambios para consolas
public class THeaderBitmapYUV_Y64_VER_2_0 : THeaderBitmapYUV_Y64_VER_1_0
{
    public uint uNumBloquesCambio;
    /// <summary>
    /// Reads only the extra field. LoadFrom1 has to be called first to read the version 1.0 fields
    /// that come before it.
    /// </summary>
    public void LoadFrom2(CFichero aFile)
    {
        uNumBloquesCambio = aFile.ReadUint();
    }
}

public class TInfoLineaYUV_Y64_VER_CONSOLAS
{
    public uint nBloque;

    // campos de sustitucion//////////////////////////////////
    public uint idCambio;
    public bool bTieneSustitucion;
    public bool bSustituido;
    public short Padding;
}

public class THeaderBitmapYUV_Y64_VER_CONSOLAS
{
    //0 - > el mismo tamaño que el original.
    //1 - > la mitad de pixeles del anterior.
    //2 - > la mitad de pixeles del anterior.
    public uint uNivelZoom;

    /// ancho en pixeles, tiene que ser multiplo a 16
    public uint uAnchoPixels;

    //alto del bitmap, tambien tiene que ser multiplo a 16
    public uint uAltoPixels;

    //numero de bloques a lo largo de un eje
    // esto sirve para alocatar espacio en la tabla de bloques de cambio (idiomas)
    public uint uNumBloquesEje;

    //el numero de bloques en un bitmap es igual a uNumBloquesEje*uNumBloquesEje
    public uint uNumBloques;
}
