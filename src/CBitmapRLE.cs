/*
 * Run-length bitmap holding one offset per scanline. Init sizes the table to the height, and the
 * offsets are read back per scan. SetData keeps nothing.
 */
using UnityEngine;

public class CBitmapRLE : CBitmap {
    public int Init(uint width, uint height, uint dataLen) { m_paOffsets = new uint[height]; return 0; }
    public void SetOffset(uint scan, uint offset) { m_paOffsets[scan] = offset; }
    public void SetData(byte[] pData, uint dataLen) { }
    public uint GetScanData(uint uScan) { return m_paOffsets[uScan]; }
    public object GetDataBuffer() { return m_paOffsets; }
    /// <summary>
    /// The stored size may be negative, so its absolute value is returned; for example, -512 gives
    /// 512.
    /// </summary>
    public uint GetBufferSize() { return (uint)Mathf.Abs(m_iTam); }

    protected int m_iTam;
    protected uint[] m_paOffsets;
    protected byte[] m_pData;

    // Run types.
    const int RUN_TYPE_TRANS = 0x00;
    const int RUN_TYPE_SOLID = 0x01;
    const int RUN_TYPE_ALIAS1 = 0x02;
    const int RUN_TYPE_ALIAS2 = 0x03;

    // Masks.
    const int RUN_TYPE_MASK = 1;
}
