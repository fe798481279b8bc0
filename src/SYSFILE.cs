/*
 * Opens a file stream and routes reads, writes, seeks and position queries through an RFileMEM
 * page cache. When nothing is open, every operation returns 0, and Eof returns true.
 */
using System;
using UnityEngine;

public class SYSFILE : IDisposable
{
	public const int SYSOPENREAD = 1;		// Open sys file for input.
	public const int SYSOPENWRITE = 2;		// Open sys file for output.
	public const int SYSSEEK_CUR = 4;			// Seek from current position
	public const int SYSSEEK_SET = 5;			// Seek from 0
	public const int SYSSEEK_END = 6;			// Seek from end

	private System.IO.FileStream m_file;
	private RFileMEM m_io;

	// Public methods
	public SYSFILE()
	{
		m_file = null;
	}

	public SYSFILE(string pszFile, int iTypeOpen)
	{
		Open(pszFile, iTypeOpen);
	}

	public void Dispose()
	{
		Close();
	}

	public bool Open(string pszFile, int iTypeOpen)
	{
		// Only the pack file is accepted when disk files are not allowed
		if (false == OriginalGame.Instance().m_allowDiskFiles && !pszFile.EndsWith(OriginalGame.Instance().m_packFileName))
		{
			return false;
		}

		// Whatever name passed the check, the stream is opened on BASE.PCK under
		// Application.streamingAssetsPath; the requested name is not used after this point.
		pszFile = System.IO.Path.Combine(UnityEngine.Application.streamingAssetsPath, "BASE.PCK");

		UnityEngine.Debug.Log("[SYSFILE] Open --> " + pszFile);

		// Reading uses OpenOrCreate with read-only access, and writing uses Create, which
		// truncates an existing file.
		System.IO.FileMode mode = System.IO.FileMode.OpenOrCreate;
		System.IO.FileAccess access = System.IO.FileAccess.Read;
		if (iTypeOpen == SYSOPENWRITE)
		{
			mode = System.IO.FileMode.Create;
			access = System.IO.FileAccess.Write;
		}

		try
		{
			m_file = System.IO.File.Open(pszFile, mode, access);
		}
		catch
		{
			m_file = null;
		}

		if (m_file != null)
		{
			m_io = new RFileMEM(m_file);
		}

		return IsOpen();
	}

	public void Close()
	{
		if (m_file != null)
		{
			m_io.Close();
			m_file = null;
		}
	}

	public int Read(byte[] pDestino, int iTamano)
	{
		if (m_file != null)
		{
			return m_io.Read(pDestino, iTamano);
		}
		return 0;
	}

	public int Write(byte[] pOrigen, int iTamano)
	{
		if (m_file != null)
		{
			return m_io.Write(pOrigen, iTamano);
		}
		return 0;
	}

	public int Write(string aString)
	{
		if (m_file != null && aString.Length > 0)
		{
			byte[] buf = new byte[aString.Length];
			for (int i = 0; i < aString.Length; i++)
			{
				// Each char keeps only its low 8 bits: 'é' (U+00E9) becomes 0xE9, and chars above
				// U+00FF lose their high byte.
				buf[i] = (byte)aString[i];
			}
			Write(buf, buf.Length);
			return buf.Length;
		}
		return 0;
	}

	public int Seek(int ioffset, int iOrigin)
	{
		if (m_file != null)
		{
			// The SYSSEEK_ codes 4, 5 and 6 map to RFileMEM's 0, 1 and 2; any other origin does
			// nothing and returns 0.
			switch (iOrigin)
			{
				case SYSSEEK_SET:
					return m_io.Seek(ioffset, RFileMEM.SEEK_SET);
				case SYSSEEK_CUR:
					return m_io.Seek(ioffset, RFileMEM.SEEK_CUR);
				case SYSSEEK_END:
					return m_io.Seek(ioffset, RFileMEM.SEEK_END);
			}
		}
		return 0;
	}

	public bool Eof()
	{
		if (m_file != null)
			return m_io.feof();

		return true;
	}

	public int Tell()
	{
		if (m_file != null)
		{
			return m_io.GetPos();
		}
		return 0;
	}

	public int Length()
	{
		if (m_file != null)
		{
			// Taken from the stream itself rather than from the size RFileMEM recorded when it was
			// created.
			return (int)m_file.Length;
		}
		return 0;
	}

	public bool IsOpen()
	{
		return m_file != null;
	}

	void OnApplicationQuit()
	{
		Close();
	}
}
