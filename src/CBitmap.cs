using UnityEngine;


/// <summary>
/// Base bitmap descriptor. A zero width marks it as not initialised, and the low flag bits hold the
/// storage format.
/// </summary>
public class CBitmap {

    public CBitmap() {
    }

    // datos

    // Propiedad de GetFlags.
    public const int FLAG_TYPE_RAW = (0x00);
    public const int FLAG_TYPE_RLC = (0x01);
    public const int FLAG_TYPE_RLE = (0x02);
    public const int FLAG_TYPE_MONO = (0x03);
    /// <summary>
    /// The low four bits hold the format (RAW, RLC, RLE, MONO); the bits-per-pixel flags sit above
    /// them.
    /// </summary>
    public const int FLAG_TYPE_MASK = (0x0F);

    // Bits per Pixel.
    public const int FLAG_16BPP = (0x10);
    public const int FLAG_32BPP = (0x20);

    // vars.

    protected uint m_uWidth;
    protected uint m_uHeight;
    protected uint m_uFlags;
    protected TVectorI2 m_vHotSpot;

    // De CGrupoEscenarioVisual.
    public virtual void End() {
        this.m_uWidth = 0;
        return;
    }

    public bool IsOk() // llamado desde escenario
    {
        return (this.m_uWidth != 0);
    }

    public uint GetWidth() {
        return (this.m_uWidth);
    }

    public uint GetHeight() {
        return (this.m_uHeight);
    }

    public uint GetFlags() {
        return (this.m_uFlags);
    }

    /// <summary>
    /// Hides object.GetType, so calls through a CBitmap reference return the format bits, not the
    /// runtime type.
    /// </summary>
    public uint GetType() {
        return (this.m_uFlags & FLAG_TYPE_MASK);
    }

    //############################# Hay que redefinir 
    public virtual bool EsTexelTransparente(uint uX, uint uY) {
        // Si es ERROR no hay bitmap de foto
        if ((uX >= this.m_uWidth) || !(uY < this.m_uHeight)) {
            // Coordinates outside the bitmap count as transparent; derived classes must keep this
            // for out-of-range input.
            return (true);
        }
        return (false);
    }


    //### SI REDEFINE EL METODO ANTERIOR DEBE TAMBIEN REDEFINIR ESTE 

    public virtual bool IniciaPintado(float fX, float fY, float fW, float fH) {
        return (false);
    }
    // Para las clases derivadas simplemente utilizar en la declaracion de herencia
    // la palabra "virtual" y todas las clases derivadas podran redefinir esta funcion


    //#########################

    public int GetHotSpotX() {
        return (this.m_vHotSpot.x);
    }
    public int GetHotSpotY() {
        return (this.m_vHotSpot.y);
    }
    public TVectorI2 GetHotSpot() {
        return (this.m_vHotSpot);
    }
    public void SetHotSpot(TVectorI2 vSpot) {
        this.m_vHotSpot = vSpot;
    }


    // De CGrupoEscenarioVisual 
    public virtual void DumpRawScan(object pDest, uint uScan, uint uStart, uint uLen) {
        return;
    }


    //Función que devuelve el puntero a una función de dibujado optimizada en función
    // de los flags que se pasan como parámetro
    // Parámetros de la expresión lambda:
    //  - CGfx - puntero a la estructura gráfica del motor 2D.
    //  - uint - valor ALPHA de blending.
    //  - int - offset del bitmap RLE a dibujar (replicar en clase derivada)
    //  - float - posición en x donde se ha de pintar.
    //  - float - posición en y donde se ha de pintar.
    public virtual object GetScanDrawFnc(uint uFlags, uint uAlfa, bool bZoom, bool bMascaras) {
        return (null);
    }
}
