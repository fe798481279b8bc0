using UnityEngine;

//##### PROS #################################################
//  - Algoritmo eficaz y de facil mantenimiento
//  - Superposicion de dibujo y efecto
//  - Facil actualizacion del algoritmo (recalcula la tabla en cada init)
// #### CONTRAS ################################################
//  - La resolucion de la Lupa es fija
//############################################################
public class CBitmapLupa : CBitmap {
    //************************** FUNCIONES PUBLICAS ************************************
    // acceso 
    public bool IsOk() {
        // Validity depends on the table bitmap only, so it hides the width-based test of the base
        // class.
        return (this.m_pTabla != null);
    }
    // Bitmap de refresco obligatoriamente por pantalla
    public CBitmap GetDrawBitmap() // bitmap con ambas partes de dibujo
    {
        return (this.m_pDibujo);
    }
    // Bitmap de apoyo para calcular el posterior bitmraps de forma incremental
    public CBitmap GetTablaBitmap() {
        return (this.m_pTabla);
    }
    // Bitmap dle efecto optico. Se puede reutilizar en otras armas (binoculares)
    public CBitmap GetEfectoBitmap() {
        // The effect bitmap is created lazily on first request and may still be null if creation
        // fails.
        if (this.m_pEfecto == null) {
            CreateEfectoBitmap();
        }
        return (this.m_pEfecto);
    }

    // funciones constructora
    public CBitmapLupa() {
    }


    // inicializa el bitmap (lupa)
    public int Init(uint uTamano) // uTamano==width y height
    {
        End();

        // Clamped to 255 because RLE16 does not allow more, then forced odd so the centre pixel is
        // exact. Example: 100 becomes 101, 300 becomes 255.
        if (uTamano > 255) { uTamano = 255; } // RLE16 no admite mas
        uTamano |= 1; // impar por estetica

        // Asignar los bitmaps en RAM
        m_pTabla = new CBitmapRAW();
        m_pDibujo = new CBitmapRAW();
        this.m_pEfecto = null; // Se asigna despues. Ej GetEfectoBitmap()

        // Both RAM bitmaps must initialise with zero status at 16 bpp, or all of them are dropped.
        if ((m_pTabla != null) && (m_pDibujo != null) && (m_pTabla.Init(uTamano, uTamano, 16) == 0) && (m_pDibujo.Init(uTamano, uTamano, 16) == 0)) {
            // Correcto el aloje RAM
            TVectorI2 vSpot = default(TVectorI2); // Centro de la lupa, es el hotspot
            // The hotspot is the lens centre. Example: size 101 gives hotspot (50,50).
            GlobalMembers.SetVector(ref vSpot, (int)(uTamano >> 1), (int)(uTamano >> 1));
            m_pDibujo.SetHotSpot(vSpot);
            m_pTabla.SetHotSpot(vSpot);
        }
        else // error
          {
            End();
        }
        // Returns 1 on failure and 0 on success, matching the other Init methods.
        if (!IsOk()) {
            return (1);
        }
        return (0);
    }

    // libera los bitmaps de la lupa
    public override void End() {
        if (IsOk()) {
            m_pTabla = null;
            m_pDibujo = null;
            m_pEfecto = null;
        }
        return;
    }


    // funcion interna de calculo (no necesita exportarse)
    public void CalculaTablaLupa(float fZoom, float fFactorCurbatura) {
        return;
    }

    // funcion interna de calculo (no necesita exportarse)
    public void CalculaTablaPrismaticos(float fFactorNariz, float fZoom, float fFactorCurbatura) {
        return;
    }

    // dibuja la lupa con la lente y otros atributos 
    public void DibujaEfecto(CRenderContext rc, int x, int y, bool bRed, bool bXflip) {
        return;
    }//end::DrawEfecto();

    public void EncodeLineRLE16(byte[] pScan, ushort[] pSrc, ref uint uOffset, uint uWidth) {
        return;
    }

    // Genera el bitmap de la lente de aumento
    public void GeneraBitmapEfecto(CRenderContext rc, int x, int y, bool bRed, bool bXflip) {
        return;
    }

    public void CreateEfectoBitmap() {
        if ((m_pEfecto == null) && (m_pDibujo != null)) {
            m_pEfecto = new CBitmapRLE16();
            if (m_pEfecto != null) {
                // Buffer is sized at two bytes per pixel of the draw bitmap. Example: 101×101
                // gives 20402 bytes.
                uint uSize = (m_pDibujo.GetWidth() * m_pDibujo.GetHeight()) * 2;
                int iRes = m_pEfecto.Init(m_pDibujo.GetWidth(), m_pDibujo.GetHeight(), uSize);
                m_pEfecto.SetHotSpot(new TVectorI2((int)(m_pDibujo.GetWidth()) >> 1, (int)(m_pDibujo.GetHeight()) >> 1));
                // Only status 1 counts as out of memory; the hotspot is set before the check.
                if (iRes == 1) // falta de memoria
                {
                    m_pEfecto = null;
                }
            }
        }
        return;
    }

    // dibuja la lupa con la lente y otros atributos 
    public void DibujaLupa(CRenderContext rc, int x, int y, bool bRed) {
        DibujaEfecto(rc, x, y, bRed, false);
        return;
    }

    // Genera el bitmap de la lente de aumento
    public void GeneraBitmapLupa(CRenderContext rc, int x, int y, bool bRed) {
        GeneraBitmapEfecto(rc, x, y, bRed, false);
        return;
    }

    // dibuja los Prismaticos
    public void DibujaPrismaticos(CRenderContext rc, int x, int y) {
        return;
    }


    //*************** VARIABLES ***********************
    private CBitmapRAW m_pTabla;
    private CBitmapRAW m_pDibujo;
    private CBitmapRLE16 m_pEfecto;

}//end::*CBitmapLupa;
