using System.Text;

public class CTokenizer
{
	public const int MAXLENTOKEN = 256;		// Max length of a token.
	public const int MAXLENERROR = 256;		// Max error length.

	public const int TOKEN_OPEN_INDEXED_BLOCK = 0;		// (
	public const int TOKEN_CLOSE_INDEXED_BLOCK = 1;		// )
	public const int TOKEN_OPEN_TAGGED_BLOCK = 2;		// [
	public const int TOKEN_CLOSE_TAGGED_BLOCK = 3;		// ]
	public const int TOKEN_TAG = 4;		// .tag
	public const int TOKEN_VALUE = 5;		// Word or "string"
	public const int TOKEN_EOF = 6;		// EOF
	public const int TOKEN_OPEN_MACRO_BLOCK = 7;		// MACRO
	public const int TOKEN_CLOSE_MACRO_BLOCK = 8;		// ENDMACRO
	public const int TOKEN_COMENTARIO_LINEA = 9;		// Comentario de una linea => #
	public const int TOKEN_COMENTARIO_BLOQUE = 10; // Comentario de bloque => /* */
	public const int TOKEN_ERROR = 11;	// ERROR in file !!!

	/// <summary>
	/// Buffer index where the current line begins; ReadChar moves it past each newline, and
	/// GetPosInLine measures the column from it.
	/// </summary>
	private int m_szLine;						// Initial pos of line in the buffer
	private bool m_bOk;
	private int m_iPosAct;
	private bool m_bTokenPending;
	private int m_TipoTokenPendiente;
	private int m_iLine;
	private bool m_bReturnComentarios;
	private int m_iNumComentariosAbiertos;  // restar uno cuando se encuentre el cierre del comentario y sumar uno cuando se encuentra la apertura. Cuando llegue a 0 no hay comentarios abiertos = fin del comentario
	private StringBuilder m_stringBuilder;

	private ByteBuffer m_byteBuffer = new ByteBuffer();
	private string m_acTokenPendiente = "";
	private CCadenaDinamica m_LastComent = new CCadenaDinamica();

	public CTokenizer()
	{
		m_bOk = false;
	}

	public void Dispose()
	{
		End();
	}

	public int Init(ByteBuffer aBuffer, bool bReturnComentarios = false)
	{
		End();
		BorraVars();
		// The buffer is assigned after BorraVars, because BorraVars replaces it with an empty one.
		m_byteBuffer = aBuffer;
		m_szLine = 0;
		m_bReturnComentarios = bReturnComentarios;
		m_bOk = true;
		m_iNumComentariosAbiertos = 0;
		m_LastComent.Init();
		m_stringBuilder = new StringBuilder();
		return 0;
	}

	public void End()
	{
		if (m_bOk)
		{
			LiberaVars();
		}
		m_TipoTokenPendiente = TOKEN_ERROR;
		m_bOk = false;
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public int PeekToken()
	{
		if (!m_bTokenPending)
		{
			RecogeToken();
		}
		return (m_TipoTokenPendiente);
	}

	public int ReadToken(ref string pacDest, uint iLen)
	{
		if (!m_bTokenPending)
		{
			RecogeToken();
		}

		if (m_bTokenPending)
		{
			pacDest = m_acTokenPendiente;
		}

		// A TOKEN_ERROR stays pending, so RecogeToken is not called again, and every later
		// PeekToken or ReadToken keeps returning TOKEN_ERROR until Init.
		if (m_TipoTokenPendiente != TOKEN_ERROR)
		{
			// And remove pending token.
			m_acTokenPendiente = "";
			m_bTokenPending = false;
		}
		return (m_TipoTokenPendiente);
	}

	public char PeekChar()
	{
		return (char)m_byteBuffer.FetchU8(m_iPosAct);
	}

	public char ReadChar()
	{
		char cElem = PeekChar();
		if (cElem == '\n')
		{
			IncLine();
			m_szLine = m_iPosAct + 1;
		}
		
		// The position never moves past the terminating zero, so reads at the end keep returning 0
		// and TOKEN_EOF repeats on each call.
		if (PeekChar() != 0)
		{
			m_iPosAct++;
		}
		
		return (cElem);
	}

    public CCadenaDinamica GetLastComent()
    {
        return m_LastComent;
    }

    public int GetLine()
	{
		return (m_iLine);
	}

	public string GetStrLine()
	{
		return ("NOT SET");
	}

	public int GetPosInLine()
	{
		int len = 0;

		if (m_iPosAct > m_szLine)
		{
			len = m_iPosAct - m_szLine;
		}

		return len;
	}

	// Private methods

	private void RecogeToken()
	{
		bool hayComentarios;
		char car;
		do
		{
			hayComentarios = false;
			SaltaHastaSiguienteToken();
			car = PeekChar();
			char carSig = PeekNextChar();
			if (car == '#')
			{
				m_TipoTokenPendiente = TOKEN_COMENTARIO_LINEA;
				SaltaComent();
				hayComentarios = true;
			}
			if (car == '/' && carSig == '*')
			{
				m_TipoTokenPendiente = TOKEN_COMENTARIO_BLOQUE;
				SaltaComentMultiLine();
				hayComentarios = true;
			}
		} while (hayComentarios && (!m_bReturnComentarios && car != 0));

		if (!hayComentarios)
		{
			switch (car)
			{
				case '[':
					m_TipoTokenPendiente = TOKEN_OPEN_TAGGED_BLOCK;
					ReadSign();
					break;

				case ']':
					m_TipoTokenPendiente = TOKEN_CLOSE_TAGGED_BLOCK;
					ReadSign();
					break;

				case '(':
					m_TipoTokenPendiente = TOKEN_OPEN_INDEXED_BLOCK;
					ReadSign();
					break;

				case ')':
					m_TipoTokenPendiente = TOKEN_CLOSE_INDEXED_BLOCK;
					ReadSign();
					break;

				case '.':
					m_TipoTokenPendiente = ReadTag();
					break;

				case '\0':
					m_TipoTokenPendiente = TOKEN_EOF;
					break;

				case '"':
					m_TipoTokenPendiente = ReadString();
					break;

				default:
					m_TipoTokenPendiente = ReadWord();

					if (m_TipoTokenPendiente == TOKEN_VALUE)
					{
						// Keywords are recognised only in unquoted words, matched with
						// Base.strcmp; a quoted "MACRO" stays TOKEN_VALUE.
						if (Base.strcmp(m_acTokenPendiente, "MACRO") == 0)
						{
							m_TipoTokenPendiente = TOKEN_OPEN_MACRO_BLOCK;
						}
						if (Base.strcmp(m_acTokenPendiente, "ENDMACRO") == 0)
						{
							m_TipoTokenPendiente = TOKEN_CLOSE_MACRO_BLOCK;
						}
					}
					break;
			}
		}

		m_bTokenPending = true;
	}

	private void SaltaHastaSiguienteToken()
	{
		bool bOk = false;

		while (!bOk)
		{
			char car;
			car = PeekChar();
			switch (car)
			{
				case '\t':
				case '\n':
				case '\r':
				case ' ':
					ReadChar();
					break;

				default:
					bOk = true;
					break;
			}
		}
	}

	private void SaltaComent()
	{
		char c = ReadChar();
		if (m_bReturnComentarios)
		{
			m_LastComent.Init();
			m_LastComent.InsertaChar(c);
		}
		bool bEnd = false;

		while (!bEnd)
		{
			char car;
			car = PeekChar();
			// The newline is left in the buffer so whitespace skipping consumes it and advances
			// the line counter. The stored text starts with '#' and gets a '\0' appended below.
			if (car == '\n' || car == '\r' || car == '\0')
			{
				bEnd = true;
			}
			else
			{
				char c2 = ReadChar();
				if (m_bReturnComentarios)
				{
					m_LastComent.InsertaChar(c2);
				}
			}
		}
		if (m_bReturnComentarios)
		{
			m_LastComent.InsertaChar('\0');
		}
	}

	private bool SaltaComentMultiLine()
	{
		bool bAbrioComentario = false;

		char car = PeekNextChar();
		if (car == '*')
		{
			bAbrioComentario = true;
			ReadChar();
			car = ReadChar();
			if (m_bReturnComentarios)
			{
				m_LastComent.Init();
				m_LastComent.InsertaChar('/');
				m_LastComent.InsertaChar('*');
			}
			m_iNumComentariosAbiertos++;

			bool bEnd = false;
			while (!bEnd)
			{
				car = PeekChar();
				switch (car)
				{
					case '*':
						char cCom = ReadChar();
						if (m_bReturnComentarios)
						{
							m_LastComent.InsertaChar(cCom);
						}
						car = PeekChar();
						if (car == '/')
						{
							m_iNumComentariosAbiertos--;
							cCom = ReadChar();
							if (m_bReturnComentarios)
							{
								m_LastComent.InsertaChar(cCom);
							}
						}
						if (m_iNumComentariosAbiertos == 0)
						{
							bEnd = true;
						}
						break;
					case '/':
						cCom = ReadChar();
						if (m_bReturnComentarios)
						{
							m_LastComent.InsertaChar(cCom);
						}
						car = PeekChar();
						if (car == '*')
						{
							m_iNumComentariosAbiertos++;
							cCom = ReadChar();
							if (m_bReturnComentarios)
							{
								m_LastComent.InsertaChar(cCom);
							}
						}
						break;
					default:
						char cCharCom = ReadChar();
						if (m_bReturnComentarios)
						{
							m_LastComent.InsertaChar(cCharCom);
						}
						break;
					// Reaching the terminator inside a comment ends it silently; no TOKEN_ERROR is
					// produced.
					case '\0':
						bEnd = true;
						break;
				}
			}
			if (m_bReturnComentarios)
			{
				m_LastComent.InsertaChar('\0');
			}
		}

		return bAbrioComentario;
	}

	private char PeekNextChar()
	{
		char cResult;
		cResult = (char)0;
		// At the end of input the next char is reported as 0 instead of reading past the
		// terminator.
		if (PeekChar() != cResult)
		{
			cResult = (char)m_byteBuffer.FetchU8(m_iPosAct + 1);
		}
		return (cResult);
	}

	private int ScanWord()
	{
		m_stringBuilder.Clear();
		int wResult = 0;

		m_acTokenPendiente = "";

		int iBufferSize = MAXLENTOKEN - 1;
		int iCopyIndex = 0;

		bool bEnd = false;
		while (!bEnd)
		{
			char car;
			car = PeekChar();
			// Only these characters end a word, so '.', '/' and '*' stay inside it: "a.b" is one
			// TOKEN_VALUE, and a '/' not followed by '*' starts a word.
			switch (car)
			{
				case (char)0:
				case '\t':
				case '\n':
				case '\r':
				case ' ':
				case '"':
				case '#':
				case '(':
				case ')':
				case '[':
				case ']':
					bEnd = true;
					break;

				default:
					char c = ReadChar();
					// Characters past MAXLENTOKEN-1 (255) are still consumed but dropped, which
					// truncates long words.
					if (iCopyIndex < iBufferSize)
					{
						m_stringBuilder.Append(c);
						++iCopyIndex;
					}
					break;
			}
		}

        m_acTokenPendiente = m_stringBuilder.ToString();

		// wResult is never changed, so ReadTag and ReadWord always succeed.
		return wResult;
	}

	private int ReadTag()
	{
		ReadChar();
		if (ScanWord() == 0)
		{
			return TOKEN_TAG;
		}
		else
		{
			return TOKEN_ERROR;
		}
	}

	private int ReadWord()
	{
		if (ScanWord() == 0)
		{
			return TOKEN_VALUE;
		}
		else
		{
			return TOKEN_ERROR;
		}
	}

	private int ReadString()
	{
		int iResult = TOKEN_VALUE;
		bool bEnd = false;
		int index = 0;
		char stringcharacter;
		int iMaxLength = MAXLENTOKEN - 1;

		// Skips the opening quote. There are no escape sequences, so the next '"' always closes
		// the string.
		ReadChar();

		m_acTokenPendiente = "";

		while (!bEnd)
		{
			stringcharacter = PeekChar();

			switch (stringcharacter)
			{
				case (char)0:
				case '\n':
				case '\r':
					bEnd = true;
					// A string cut off by a line end or end of input yields TOKEN_ERROR, keeps its
					// partial text, and then stays pending as ReadToken describes.
					iResult = TOKEN_ERROR;
					break;

				case '"':
					ReadChar();
					bEnd = true;
					break;

				default:
					char c = ReadChar();
					if (index < iMaxLength)
					{
						m_acTokenPendiente +=  "" + c;
						++index;
					}
					break;
			}
		}

		return iResult;
	}

	private void ReadSign()
	{
		ReadChar();
	}

	private void IncLine()
	{
		m_iLine++;
	}

	private bool IsValidAsciiChar(char cChar)
	{
		return (cChar >= ' ' && cChar <= 0xff);
	}

	private void BorraVars()
	{
		m_acTokenPendiente = "";
		m_bTokenPending = false;
		m_iPosAct = 0;
		m_TipoTokenPendiente = TOKEN_ERROR;
		// Lines are counted from 1.
		m_iLine = 1;
		m_szLine = 0;
		m_byteBuffer = new ByteBuffer();
	}

	private void LiberaVars()
	{
	}
}
