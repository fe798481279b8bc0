/*
 * Wraps a fixed-size ByteBuffer with one read/write cursor and a high-water mark of bytes written.
 * Init has to come first: it allocates a zero-filled buffer and resets the cursor and the count.
 * Get methods read little-endian values at the cursor and Add methods write them, each moving the
 * cursor by the value's size. Reads beyond the buffer yield zeros and writes beyond it are
 * dropped, yet the cursor still advances.
 */
using System;
using UnityEngine;

public class CBinaryDataBuffer
{
    private int m_uTamBuffer;
    private int m_uPosCursor;
    /// <summary>
    /// Highest cursor position reached by any Add; moving the cursor back and writing again doesn't
    /// lower it.
    /// </summary>
    private int m_uBytesUsados;
    private ByteBuffer m_buffer = new ByteBuffer();


    public enum TManejoPuntero
    {
        COPIAR_DATOS,
        SOLO_RESERVAR_MEMORIA
    };

    public CBinaryDataBuffer()
    {
    }

    public int Init(int uTamBuffer)
    {
        End();

        m_buffer.Allocate(uTamBuffer);

        m_uBytesUsados = 0;
        m_uTamBuffer = uTamBuffer;
        m_uPosCursor = 0;
        return Base.RET_OK;
    }
    public void End()
    {
    }
    public bool IsOk()
    {
        return true;
    }
    public void SetPosCursor(int uPos)
    {
        m_uPosCursor = uPos;
    }
    public int GetPosCursor()
    {
        return m_uPosCursor;
    }
    public int GetTam()
    {
        return m_uTamBuffer;
    }
    public Byte[] GetBuffer()
    {
        return m_buffer.GetAddr();
    }
    public bool IsAtEnd()
    {
        // Exact equality, so a cursor that has moved past the size doesn't count as at the end.
        return (m_uPosCursor == m_uTamBuffer);
    }
    public int GetCantBytesUsados()
    {
        return m_uBytesUsados;
    }

    public int GetInt()
    {
        int uTam = 4;
        uint iRet = m_buffer.FetchU32(m_uPosCursor);
        m_uPosCursor += uTam;
        return (int)iRet;
    }
    public ushort GetWord()
    {
        int uTam = 2;
        ushort wRet = m_buffer.FetchU16(m_uPosCursor);
        m_uPosCursor += uTam;
        return wRet;
    }
    public Byte GetByte()
    {
        int uTam = 1;
        Byte cRet;
        cRet = m_buffer.FetchU8(m_uPosCursor);
        m_uPosCursor += uTam;
        return cRet;
    }
    public bool GetBool()
    {
        int uTam = 1;
        Byte cRet;
        cRet = m_buffer.FetchU8(m_uPosCursor);
        m_uPosCursor += uTam;
        return ((cRet != 0) ? true : false);
    }
    public string GetPuntString(uint uTam = 0)
    {
        char cLetra;
        string pStr = "";

        // Consumes the terminating zero as well, leaving the cursor just after it, and stops at
        // the buffer size if no terminator appears.
        while (m_uPosCursor < m_uTamBuffer)
        {
            cLetra = (char)m_buffer.FetchU8(m_uPosCursor++);
            if (cLetra == '\0')
            {
                break;
            }
            else
            {
                pStr += cLetra;
            }
        }

        return (pStr);
    }
    public void GetDatoGenerico(Byte[] pDest, int uTam)
    {
        // Bytes past the end of the buffer are copied as zero.
        for (int iPos = 0; iPos < uTam; iPos++)
        {
            pDest[iPos] = m_buffer.FetchU8(m_uPosCursor + iPos);
        }
        m_uPosCursor += uTam;
    }
    public void AddInt(int iDato)
    {
        int uTam = 4;

        m_buffer.PutU32(m_uPosCursor, (uint)iDato);
        m_uPosCursor += uTam;
        AjustaCantBytesUsados();
    }
    public void AddWord(ushort wDato)
    {
        int uTam = 2;

        m_buffer.PutU16(m_uPosCursor, wDato);
        m_uPosCursor += uTam;
        AjustaCantBytesUsados();
    }
    public void AddByte(Byte cDato)
    {
        int uTam = 1;

        m_buffer.PutU8(m_uPosCursor, cDato);
        m_uPosCursor += uTam;
        AjustaCantBytesUsados();
    }
    public void AddBool(bool bDato)
    {
        int uTam = 1;

        m_buffer.PutU8(m_uPosCursor, (Byte)(bDato ? 1 : 0));
        m_uPosCursor += uTam;
        AjustaCantBytesUsados();
    }

    public void AddDatoGenerico(Byte[] pSrc, int uTam)
    {
        for (int iPos = 0; iPos < uTam; iPos++)
        {
            m_buffer.PutU8(m_uPosCursor + iPos, pSrc[iPos]);
        }
        m_uPosCursor += uTam;
        AjustaCantBytesUsados();
    }
    public void AddString(string pSrc)
    {
        // Writes the characters narrowed to bytes plus a terminating zero, length + 1 bytes in
        // all, in the layout GetPuntString reads back.
        int uTam = (pSrc.Length);
        for (int iPos = 0; iPos < uTam; iPos++)
        {
            m_buffer.PutU8(m_uPosCursor++, (byte)pSrc[iPos]);
        }
        m_buffer.PutU8(m_uPosCursor++, 0);
        AjustaCantBytesUsados();
    }

    private void AjustaCantBytesUsados()
    {
        // Writing 10 bytes, setting the cursor to 0 and adding an int leaves the count at 10.
        if (m_uPosCursor > m_uBytesUsados)
        {
            m_uBytesUsados = m_uPosCursor;
        }
    }
}
