/*
 * Builds a byte string in a ByteBuffer that grows in 16384-byte steps as characters are appended.
 * Init has to run first: it clears the buffer and reserves the first step. End releases the
 * storage only after a successful Init.
 */
using System;

public class CCadenaDinamica : System.IDisposable
{
    public const int TAMANOPETICIONESMEMORIA = 16384;

    /// <summary>
    /// Allocated capacity, which GetSize returns; m_iPosActual counts the characters inserted.
    /// </summary>
    private int m_iSize;
    private int m_iPosActual;
    private bool m_bOk;
    private ByteBuffer m_pacCadena = new ByteBuffer();

    public CCadenaDinamica()
    {
        m_bOk = false;
    }
    public void Dispose()
    {
        End();
    }
    public int Init()
    {
        int iRet = 0;

        End();

        BorraVars();

        if (Crece() != 0)
        {
            iRet = 1; //error
            LiberaVars();
        }
        else
        {
            m_bOk = true;
        }

        return iRet;
    }
    public void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public int GetSize()
    {
        return m_iSize;
    }

    public ByteBuffer GetCadena()
    {
        return m_pacCadena;
    }
    public bool IsOk()
    {
        return m_bOk;
    }

    public void InsertaChar(char cLetra)
    {
        int iRet = 0;

        // Grows before writing once the next position would reach the capacity, so at least one
        // zero byte always follows the text; with capacity 16384 and 16383 characters stored, the
        // buffer grows to 32768 first.
        if (m_iPosActual + 1 >= m_iSize)
        {
            iRet = Crece();
        }

        if (iRet == 0)
        {
            m_pacCadena.PutU8(m_iPosActual, (Byte)cLetra);
            m_iPosActual++;
        }
    }

    public void InsertaCad(ByteBuffer aBuffer)
    {
        for (int i = 0; i < aBuffer.GetSize(); ++i)
        {
            InsertaChar((char)aBuffer.FetchU8(i));
        }
    }

    public void InsertaCad(string aBuffer)
    {
        for (int i = 0; i < aBuffer.Length; ++i)
        {
            InsertaChar(aBuffer[i]);
        }
    }

    private int Crece()
    {
        int iRet = 0;

        m_iSize += CCadenaDinamica.TAMANOPETICIONESMEMORIA;
        m_pacCadena.Resize(m_iSize);
        return iRet;
    }

    private void BorraVars()
    {
        m_pacCadena.Allocate(0);
        m_iSize = 0;
        m_iPosActual = 0;
    }

    private void LiberaVars()
    {
        m_pacCadena.Allocate(0);
    }
};
