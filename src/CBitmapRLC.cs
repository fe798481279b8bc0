/*
 * Run-length bitmap that keeps one data offset per scanline. Init sizes the offset table to the
 * height, SetOffset fills it, and GetScanData and GetDataBuffer read it back. Init must run before
 * SetOffset or GetScanData, because both index that table.
 */
using UnityEngine;


public class CBitmapRLC : CBitmap {

    // Funciones	

    public struct TRLC_FileHeader {
        public uint uId;
        public uint uSizeX;
        public uint uSizeY;
        public uint uEs16Bpp;
        public uint uDataLen;
    };

    protected uint[] m_paOffsets;
    protected byte[] m_pData;
    protected ushort[] m_pPaleta;


    // Run types.
    const int RUN_TYPE_TRANS = 0x00;
    const int RUN_TYPE_SOLID = 0x01;
    const int RUN_TYPE_ALIAS1 = 0x02;
    const int RUN_TYPE_ALIAS2 = 0x03;

    // Masks.
    const int RUN_TYPE_MASK = 1;

    public int Init(uint width, uint height, uint dataLen) {
        m_paOffsets = new uint[height];
        return 0;
    }

    public void SetOffset(uint scan, uint offset) {
        m_paOffsets[scan] = offset;
    }

    public void SetData(byte[] pData, uint dataLen) {
    }

    /// <summary>
    /// Every texel, whether inside or outside the bounds, is reported as transparent, which
    /// replaces the bounds check in the base class.
    /// </summary>
    public override bool EsTexelTransparente(uint x, uint y) {
        return true;
    }


    public int CargaDeFichero(CFichero pFile) {
        return 0;
    }

    public uint GetScanData(uint uScan) {
        return (m_paOffsets[uScan]);
    }

    public object GetDataBuffer() {
        return (m_paOffsets);
    }
}
