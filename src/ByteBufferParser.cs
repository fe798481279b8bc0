/*
 * Reads and writes a ByteBuffer sequentially through one cursor shared by both directions. Reads
 * are little-endian and clamp to the last byte instead of failing, while writes grow the buffer in
 * 131072-byte blocks before storing.
 */
using System;
using System.Text;
using System.Security;
// Utiliza una ByteBuffer

public class ByteBufferParser : System.IDisposable
{
    private System.Text.StringBuilder m_stringBuilder = new System.Text.StringBuilder();

    private const int WRITE_BLOCK_SIZE = 131072;

    public ByteBuffer m_buffer;
    /// <summary>
    /// Next byte position for reads and writes; reads can push it past the size.
    /// </summary>
    private int m_cursor;

    public ByteBufferParser()
    {
        m_cursor = 0;

    }

    public ByteBufferParser(int aBufferSize)
    {
        m_cursor = 0;
        m_buffer = new ByteBuffer();
        m_buffer.Allocate(aBufferSize);
    }

    public ByteBufferParser(ByteBuffer aBuffer)
    {
        m_cursor = 0;
        m_buffer = aBuffer;
    }

    public void Dispose()
    {
        m_buffer = null;
    }

    public void LoadFile(String aFilename)
    {
        m_buffer = new ByteBuffer();
        m_buffer.LoadFile(aFilename);
    }

    // Cursor analsis

    public int GetCursor()
    {
        return m_cursor;
    }

    public void SetCursor(int aPos)
    {
        m_cursor = aPos;
    }

    public void AdvanceCursor()
    {
        m_cursor++;
    }

    public int GetSize()
    {
        return m_buffer.GetSize(); ;
    }

    public bool IsEof()
    {
        return (m_cursor >= m_buffer.GetSize());
    }

    public byte PeekByte(int anOffset = 0)
    {
        int size = m_buffer.GetSize();
        if (size > 0)
        {
            int pos = m_cursor + anOffset;
            // Positions past the end read the last byte; an empty buffer gives 0.
            pos = (pos < size) ? pos : (size - 1);
            return m_buffer.FetchU8(pos);
        }
        else
        {
            return 0;
        }
    }

    public byte ReadByte()
    {
        if (m_buffer.m_bufferSize > 0)
        {
            // The cursor advances even when clamped, so reads past the end keep returning the last
            // byte while IsEof stays true.
            int pos = m_cursor++;
            pos = (pos < m_buffer.m_bufferSize) ? pos : (m_buffer.m_bufferSize - 1);
            return m_buffer.m_buffer[pos];
        }
        else
        {
            return 0;
        }
    }

    public ushort ReadUshort()
    {
        // C# evaluates operands left to right, so the first byte read becomes the low byte.
        return (ushort)((ReadByte() + (ReadByte() << 8)) & 0xffff);
    }

    public uint ReadUint()
    {
        return (uint)(ReadByte() + (ReadByte() << 8) + (ReadByte() << 16) + (ReadByte() << 24));
    }

    public int ReadInt()
    {
        return (int)ReadUint();
    }

    public String ReadString(int aSize)
    {
        m_stringBuilder.Clear();

        // Consumes a fixed-width field of aSize bytes: it stops at the terminator, then skips the
        // remainder. With aSize 8 holding ABC and zeros, 4 bytes are read and the cursor moves 4
        // more, 8 in total.
        while (aSize != 0)
        {
            byte c = ReadByte();
            aSize--;
            if (c == 0) break;
            m_stringBuilder.Append((char)c);
        }
        m_cursor += aSize;

        return m_stringBuilder.ToString();
    }

    public bool ReadBool()
    {
        return ReadByte() == 0 ? false : true;
    }

    public float ReadFloat()
    {
        // Reads only when four bytes remain; otherwise returns 0 and leaves the cursor where it
        // was.
        if (m_cursor <= m_buffer.m_bufferSize - 4)
        {
            float valor = BitConverter.ToSingle(m_buffer.GetAddr(), m_cursor);
            m_cursor += 4;
            return valor;
        }
        else
        {
            return 0.0f;
        }
    }

    public ByteBuffer GetBuffer()
    {
        return m_buffer;
    }

    // Write functions

    public void PrepareForWrite(int aNumBytes)
    {
        // A null buffer is created with one WRITE_BLOCK_SIZE block.
        if (m_buffer == null)
        {
            m_buffer = new ByteBuffer();
            m_buffer.Allocate(WRITE_BLOCK_SIZE);
            return;
        }

        // Grows by one block whenever the write would reach the end; Resize keeps the bytes
        // already written.
        if (m_cursor + aNumBytes >= m_buffer.GetSize())
        {
            m_buffer.Resize(m_buffer.GetSize() + WRITE_BLOCK_SIZE);
        }
    }

    public void WriteByte(byte aByte)
    {
        PrepareForWrite(1);
        m_buffer.PutU8(m_cursor, aByte);
        m_cursor++;
    }

    public void WriteUshort(ushort aValue)
    {
        PrepareForWrite(2);
        m_buffer.PutU16(m_cursor, aValue);
        m_cursor += 2;
    }

    public void WriteUint(uint aValue)
    {
        PrepareForWrite(4);
        m_buffer.PutU32(m_cursor, aValue);
        m_cursor += 4;
    }

    public void WriteString(string aString, int aLength)
    {
        // Writes a fixed-length field with each character masked to its low byte: longer strings
        // are cut at aLength with no terminator, and shorter ones are padded with zeros, so ("AB",
        // 4) writes 41 42 00 00.
        for (int i = 0; i < aString.Length; ++i)
        {
            if (aLength <= 0) break;
            byte b = (byte)(aString[i] & 0xff);
            WriteByte(b);
            aLength--;
        }

        while (aLength > 0)
        {
            WriteByte(0);
            aLength--;
        }
    }
};
