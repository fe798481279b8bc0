/*
 * Background bitmap that records only its size, a zero hot spot and the RLE type in its flags.
 * Init calls End first, so a second Init clears the old width before storing the new values. Init
 * always returns 0, and the data accessors store nothing and return zero or null.
 */
using UnityEngine;

public class CBitmapFondo : CBitmap {

    public int Init(uint width, uint height, uint dataLen) {
        End();

        int iStatus = 0;
        this.m_vHotSpot.x = 0; this.m_vHotSpot.y = 0;
        this.m_uWidth = width;
        this.m_uHeight = height;
        this.m_uFlags = FLAG_TYPE_RLE;
        this.m_vHotSpot.x = 0;
        this.m_vHotSpot.y = 0;

        return (iStatus);
    }

    // BORRA 
    public override void End() {
        // IsOk tests for a nonzero width, so End leaves an uninitialised or already ended bitmap
        // untouched.
        if (IsOk()) {
            base.End();
        }

    }

    //########################################

    public void SetOffset(uint scan, uint offset) {
    }





    //################ Leer datos globales #######################################

    public void SetData(byte[] pData, uint dataLen) {
        return;
    }

    public byte GetScanData(uint uScan) {
        return (0);
    }

    public uint GetNumMallasAgua() {
        return (0);
    }

    public object GetDataBuffer() {
        return (null);
    }

    public override object GetScanDrawFnc(uint uFlags, uint uAlfa, bool bZoom, bool bMascaras) {
        return (null);
    }


    public override bool IniciaPintado(float x, float y, float w, float h) {
        return (true);
    }


}
