/// <summary>
/// Tracks the pressed state of a fixed set of key codes as bits in one CFlags, keyed by each code's
/// position in m_aiTablaKeyCode. Codes outside the table are ignored on write and read as not
/// pressed.
/// </summary>
public class CStatusKeyboard
{
    bool m_bOk;

    /// <summary>
    /// Order matters here: index i maps to flag bit i+1, with bit 0 unused. Inserting a code shifts
    /// the bit of every later key and changes the meaning of flag values passed through
    /// SetKeyBoardStatus or Copia.
    /// </summary>
    static int[] m_aiTablaKeyCode = {
        38, // UpArrow
        40, // DownArrow
        37, // LeftArrow
        39, // RightArrow
        17, // Control
        16, // Shift
        18, // Alt
        32, // Space
        107, // Plus
        109, // Minus
        106, // Multiply
        111, // Divide
        36, // Home
        35, // End
        121, // F10,
        122, // F11,
        13, // Enter
        9  // TABulador
    };

    CFlags m_Flags = new CFlags();

    public CStatusKeyboard() => m_bOk = false;

    public int Init()
    {
        int iHr = 0;

        // Calling End first lets Init be repeated. iHr stays 0, so m_bOk always ends up true.
        End();

        BorraVars();

        if (iHr != 0)
        {
            LiberaVars();
        }
        else
        {
            m_bOk = true;
        }

        return iHr;
    }

    public void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk() => m_bOk;


    public bool GetKeyBoardStatus(int iKey)
    {
        bool fPulsada = false;
        for (int i = 0; i < m_aiTablaKeyCode.Length; ++i)
        {
            if (m_aiTablaKeyCode[i] == iKey)
            {
                // Example: Shift, code 16, sits at index 5, so its mask is 1 << 6 = 64.
                fPulsada = m_Flags.IsSet((uint)(1 << (i + 1)));
            }
        }
        return fPulsada;
    }

    public int GetNumKeyCodes() => m_aiTablaKeyCode.Length;

    public int GetKeyCode(int iIndice) => m_aiTablaKeyCode[iIndice];

    public void SetStatusKeyCode(int iKeyCode, bool bPressed)
    {
        for (int i = 0; i < m_aiTablaKeyCode.Length; ++i)
        {
            if (m_aiTablaKeyCode[i] == iKeyCode)
            {
                if (bPressed)
                {
                    m_Flags.Set((uint)(1 << (i + 1)));
                }
                else
                {
                    m_Flags.Clear((uint)(1 << (i + 1)));
                }
            }
        }
    }

    public void Copia(CStatusKeyboard pStatusKeyboard)
    {
        m_Flags.CopyFrom(pStatusKeyboard.m_Flags);
    }


    public void ResetInfo() => m_Flags.ClearAll();

    /// <summary>
    /// Returns the live flags, not a copy, so changes made through the result alter this keyboard
    /// state.
    /// </summary>
    public CFlags GetKeyBoardStatus() => m_Flags;

    public void SetKeyBoardStatus(CFlags Flags) => m_Flags.CopyFrom(Flags);

    //private:
    void BorraVars() { }

    void LiberaVars() { }
}
