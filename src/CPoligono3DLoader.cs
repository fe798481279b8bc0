/*
 * Memory provider and polygon loader with no state: every Init, allocation and Load call returns
 * 0, counts and bytes used are 0, and Compactar, Translate and End do nothing.
 */
using System;

public class CPoligono3dMemoryProvider
{
    public CPoligono3dMemoryProvider(String pFile) { }

    public int Init(int iIniciales, int iCrecimineto) { return 0; }
    public void End() { }

    public bool IsOk() => true;

    public void Compactar() { }

    public void Translate(CPoligono3d pPoli) { }

    /// <summary>
    /// Both allocators return 0 for any requested count, zero included.
    /// </summary>
    public int Alloc_Vertices(uint uVert) { return 0; }
    public int Alloc_Texturas(uint uText) { return 0; }

    public int GetNumEntradas() => 0;

    public int GetNumBytesUsados() => 0;
}

public class CPoligono3dLoader
{
    public int Init(CPoligono3dMemoryProvider pMemProvider, CFichero pFile, CPoligono3d pPoli) { return 0; }
    public void End() { }

    public bool IsOk() => true;

    /// <summary>
    /// Ignores the short-load flag, the conversion table and the material manager.
    /// </summary>
    public int Load(bool bShortLoad, uint[] paConversionMat, CGestorMateriales pGestorMat) { return 0;  }
}
