/*
 * Holds a byte array with a logical size and reads or writes integers, floats and zero-terminated
 * strings at absolute positions. Integers are little-endian. Reads past the logical size return
 * zero and writes past it are dropped, so overruns raise no error. Allocate, Resize and Copy
 * replace the array, and the parser and buffer classes in this program use it as their storage.
 */
using System;
using System.Diagnostics;
using System.Text;

using Debug = UnityEngine.Debug;

public class ByteBuffer : System.IDisposable
{
    /// <summary>
    /// Scratch builder for FetchString, cleared at each call.
    /// </summary>
    private System.Text.StringBuilder m_stringBuilder = new System.Text.StringBuilder();

    public byte[] m_buffer;
    /// <summary>
    /// Logical size; the read and write bounds checks use it rather than the array length.
    /// </summary>
    public int m_bufferSize;

    public ByteBuffer()
    {
    }

    public void Dispose()
    {
        m_buffer = null;
        m_bufferSize = 0;
    }

    public void LoadUnityFile(string aFullPath)
    {
        m_buffer = UnitySaveData.ReadFile(aFullPath);
        // A null read result leaves the size at 0, so every fetch then returns zero.
        m_bufferSize = ((m_buffer != null) ? m_buffer.Length : 0);
    }

    public void SaveUnityFile(string aFullPath)
    {
        UnitySaveData.WriteFile(aFullPath, m_buffer);
    }

    public ByteBuffer(ByteBuffer aSrc)
    {
        Copy(aSrc, 0);
    }

    public ByteBuffer(string aString)
    {
        SetString(aString);
    }

    public ByteBuffer(System.Collections.BitArray arr)
    {
        Allocate(arr.Length);
        for (int i = 0; i < arr.Length; ++i)
        {
            // Stores one byte per bit, 1 or 0, so a 16-bit array becomes 16 bytes.
            byte _value = (byte)(arr[i] ? 1 : 0);
            PutU8(i, _value);
        }
    }

    public void LoadFile(string aFilename)
    {
        CFichero f = Globals.g_pSistemaFicheros.Open(aFilename, CSistemaFicheros.TTipoOpen.READ, true);
        Allocate(f.Length());
        f.Read(m_buffer, f.Length());
        Globals.g_pSistemaFicheros.Close(f);
    }

    public void Allocate(int aSize)
    {
        // Discards the old contents: a positive size leaves a fresh zero-filled array, and 0
        // leaves the array null.
        m_bufferSize = aSize;
        if (aSize == 0)
        {
            m_buffer = null;
            return;
        }

        if (m_buffer == null || m_buffer.Length < aSize)
        {
            m_buffer = new byte[m_bufferSize];
        }

        m_buffer = (m_bufferSize != 0) ? new byte[m_bufferSize] : null;
    }

    public void Resize(int aNewSize)
    {
        // A size-0 buffer has nothing to keep and goes through Allocate; otherwise the first
        // min(old, new) bytes are copied, so growing from 4 to 6 keeps all 4 and zero-fills 2, and
        // shrinking to 2 keeps the first 2.
        int aSize = m_bufferSize;
        if (aSize != 0)
        {
            byte[] oldBuffer = m_buffer;
            m_buffer = new byte[aNewSize];
            m_bufferSize = aNewSize;

            int size = (aNewSize > aSize) ? aSize : aNewSize;
            if (size > 0)
            {
                System.Array.Copy(oldBuffer, m_buffer, size);
            }
        }
        else
        {
            Allocate(aNewSize);
        }
    }

    public void Copy(ByteBuffer aSource, int anOffset)
    {
        // Copies from anOffset to the end: a 10-byte source with offset 3 gives 7 bytes, and an
        // offset at or past the end leaves this buffer empty.
        int size = aSource.GetSize() - anOffset;
        if (size > 0)
        {
            Allocate(size);
            for (int i = 0; i < size; ++i)
            {
                PutU8(i, aSource.FetchU8(anOffset + i));
            }
        }
        else
        {
            Allocate(0);
        }
    }

    public byte[] GetAddr()
    {
        return m_buffer;
    }

    public byte[] GetAddr(int aSize)
    {
        Allocate(aSize);
        return GetAddr();
    }

    public int GetSize()
    {
        return m_bufferSize;
    }

    public char FetchChar(int aPos)
    {
        if (aPos >= m_bufferSize)
        {
            return '\0';
        }

        return (char)m_buffer[aPos];
    }

    public byte FetchU8(int aPos)
    {
        if (aPos >= m_bufferSize)
        {
            return 0;
        }
        return m_buffer[aPos];
    }

    public ushort FetchU16(int aPos)
    {
        // Little-endian: bytes 0x34 then 0x12 give 0x1234.
        return (ushort)(FetchU8(aPos) + (FetchU8(aPos + 1) << 8));
    }

    public uint FetchU32(int aPos)
    {
        return FetchU8(aPos) + ((uint)FetchU8(aPos + 1) << 8) + ((uint)FetchU8(aPos + 2) << 16) + ((uint)FetchU8(aPos + 3) << 24);
    }

    public float FetchFloat(int aPos)
    {
        // Needs four bytes left, otherwise returns 0; BitConverter uses the machine's byte order.
        if (aPos <= m_bufferSize - 4)
        {
            return BitConverter.ToSingle(m_buffer, aPos);
        }

        return 0.0f;
    }

    public string FetchString(int aPos)
    {
        m_stringBuilder.Clear();
        // Stops at the first zero byte or the logical end, widening each byte to a char.
        for (int i = aPos; i < m_bufferSize; ++i)
        {
            char c = (char)m_buffer[i];
            if (c == 0) break;
            m_stringBuilder.Append(c);
        }

        return m_stringBuilder.ToString();
    }

    public void PutU8(int aPos, byte aValue)
    {
        // Writes at or past the logical size are silently ignored.
        if (aPos < m_bufferSize)
        {
            m_buffer[aPos] = aValue;
        }
    }

    public void PutU16(int aPos, ushort aValue)
    {
        PutU8(aPos, (byte)(aValue & 0xff));
        PutU8(aPos + 1, (byte)(aValue >> 8));
    }

    public void PutU32(int aPos, uint aValue)
    {
        PutU8(aPos, (byte)(aValue & 0xff));
        PutU8(aPos + 1, (byte)((aValue >> 8) & 0xff));
        PutU8(aPos + 2, (byte)((aValue >> 16) & 0xff));
        PutU8(aPos + 3, (byte)((aValue >> 24) & 0xff));
    }

    public void SetString(string aString)
    {
        // One extra byte holds the terminating zero; characters are narrowed to their low byte.
        Allocate(aString.Length + 1);
        for (int i = 0; i < aString.Length; ++i)
        {
            PutU8(i, (byte)aString[i]);
        }

        PutU8(aString.Length, 0);
    }

    public int FindString(string aString)
    {
        // An empty pattern matches at 0; otherwise returns the first offset where each byte equals
        // the matching pattern character, or -1.
        int size = aString.Length;
        if (size == 0)
            return 0;

        for (int i = 0; i + size <= m_bufferSize; ++i)
        {
            int j;
            for (j = 0; j < size; ++j)
            {
                if (m_buffer[i + j] != aString[j])
                    break;
            }

            if (j == size)
                return i;
        }

        return -1;
    }
};
