using UnityEngine;

/// <summary>
/// Raw bitmap that keeps per-scan offsets next to the pixel data.
/// </summary>
public class CBitmapRAW : CBitmap {

    protected uint[] m_paOffsets;
    protected uint[] m_paOffsetsReal;
    protected byte[] m_pData;

    public int Init(uint width, uint height, uint uBpp = 16) {
        return (0);
    }

    /// <summary>
    /// Returns the offsets table, not the pixel bytes; the pixel bytes come from GetDrawBuffer.
    /// </summary>
    public uint[] GetDataBuffer() {
        return (this.m_paOffsets);
    }
    public byte[] GetDrawBuffer() {
        return (this.m_pData);
    }

    // Returns pointer to the data buffer.
    public uint[] DataBuffer() {
        return (m_paOffsets);
    }

    public byte[] DrawBuffer() {
        return (this.m_pData);
    }

    // Returns offset in DataBuffer for a given scan.
    public uint GetScanData(uint uScan) {
        return 0;
    }
}
