/*
 * Opens game files either as loose files under an installation directory or as entries inside
 * registered pack archives, and returns them as CFicheroDisco or CFicheroPack objects, or as a raw
 * SYSFILE positioned at a pack entry. Re-running Init drops every registered pack, so InsertaCPK
 * calls have to come after it. Open tries the disk first when OriginalGame allows disk files, then
 * searches the packs. The Length helpers and the static CargaFicheroAscii open, read and close
 * files through these methods; CargaFicheroAscii uses the global Globals.g_pSistemaFicheros
 * instance.
 */
using System.Collections.Generic;

public class CSistemaFicheros
{
	private bool m_bOk;
	private string m_pszDirectorioInstalacion;
	private string m_OutputDir;
	private LinkedList<CGestorPack> m_listaCPK = new LinkedList<CGestorPack>();

	public CSistemaFicheros()
	{
		m_bOk = false;
	}

	public void Close()
	{
		foreach (var gestor in m_listaCPK)
		{
			gestor.End();
		}
	}

	public int Init(string pszDirectorioInstalacion)
	{
		int result = 0;

		// End runs LiberaVars only while m_bOk is set, and LiberaVars replaces the pack list with
		// an empty one, so re-initialising forgets all packs added before.
		End();
		BorraVars();
		m_bOk = true;
		m_pszDirectorioInstalacion = pszDirectorioInstalacion;

		return result;
	}

	public void End()
	{
		if (m_bOk)
		{
			LiberaVars();
		}

		m_bOk = false;
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public CFichero Open(string pszFile, TTipoOpen Type, bool bMensajeError = true)
	{
		CFichero pFichero = null;

		// If we are allowed to use disk files
		if (OriginalGame.Instance().m_allowDiskFiles)
		{
			// Open in instal dir
			string acFuente = pszFile.ToUpperInvariant();
			// Only the relative name is upper-cased, and the directory is prepended with no
			// separator, e.g. "data/a.txt" becomes installDir + "DATA/A.TXT".
			string acCompleto = GetFullName(acFuente, TTipoAcceso.TA_INSTALLATION_RELATIVE);
			CFicheroDisco pFicheroDisco = new CFicheroDisco();
			if (pFicheroDisco.Init(acCompleto, Type) == 0)
			{
				pFichero = pFicheroDisco;
			}
			else
			{
				pFicheroDisco = null;
			}
		}

		// Not found disk file
		if (pFichero == null)
		{
			// Each pack is checked with pszFile exactly as passed, not upper-cased. The loop does
			// not stop at a match, so when several packs hold the name, the file built for the
			// last of them is returned.
			foreach (var gestor in m_listaCPK)
			{
				// Attempt to find
				PAQ_CFichero pPackFile = gestor.Find(pszFile);

				if (pPackFile != null)
				{
					CFicheroPack pFicheroPack = new CFicheroPack();
					if (pFicheroPack.Init(gestor, pPackFile.m_iOffset, pPackFile.m_iTamano, Type) == 0)
					{
						pFichero = pFicheroPack;
						Logging.PackFile("Open DATA.PCK : " + pszFile);
					}
					else
					{
						pFicheroPack = null;
					}
				}
			}
		}

		return pFichero;
	}

	public CFichero OpenFullName(string pszFile, TTipoOpen Type, bool bMensajeError = true)
	{
		CFicheroDisco pFicheroDisco = new CFicheroDisco();
		if (pFicheroDisco.Init(pszFile, Type) == 0)
		{
			return pFicheroDisco;
		}
		return null;
	}

	public CFichero OpenOutputFile(string pszFile, TTipoOpen Type, bool bMensajeError = true)
	{
		string acCompleto;
		// Unlike Open, the output directory is upper-cased too, because the whole concatenation is
		// converted.
		acCompleto = (m_OutputDir + pszFile).ToUpperInvariant();

		CFicheroDisco pFicheroDisco = new CFicheroDisco();
		if (pFicheroDisco.Init(acCompleto, Type) == 0)
		{
			return pFicheroDisco;
		}

		return null;
	}

	public System.Object OpenFileWithHandle(string pszFile)
	{
		return null;
	}

	public SYSFILE OpenFileWithFile(string pszFile)
	{
		// File name cleanup
		string acFuente = pszFile;
		// A leading installation directory is cut off when Base.strnicmp returns 0 over its
		// length, leaving the relative name the packs are searched by.
		if (Base.strnicmp(acFuente, m_pszDirectorioInstalacion, m_pszDirectorioInstalacion.Length) == 0)
		{
			acFuente = acFuente.Substring(m_pszDirectorioInstalacion.Length);
		}
		string acCompleto = acFuente.ToUpperInvariant();

		// Try to open from the packs
		foreach (var gestor in m_listaCPK)
		{
			PAQ_CFichero pPackFile = gestor.Find(acCompleto);

			if (pPackFile != null)
			{
				// The pack archive itself is reopened and moved to the entry's offset. The caller
				// gets a stream starting at the entry, with no end limit attached since m_iTamano
				// is not passed along.
				SYSFILE fileOpened = new SYSFILE(gestor.GetFilename(), SYSFILE.SYSOPENREAD);
				if (fileOpened.IsOpen())
				{
					fileOpened.Seek(pPackFile.m_iOffset, SYSFILE.SYSSEEK_SET);
					return fileOpened;
				}
			}
		}

		// Could not found
		return new SYSFILE();
	}

	public void SetOutputDir(string pszFile)
	{
		m_OutputDir = pszFile;
	}

	public void Close(CFichero pFichero)
	{
		if (pFichero != null)
		{
			pFichero.End();
			pFichero = null;
		}
	}

	// Ordenes de montaje, las hara el sistema de ficheros
	public int InsertaCPK(string pszFile)
	{
		UnityEngine.Debug.Log("Insert pack " + pszFile);

		// Returns 0 when the pack manager initialises and is appended, and 1 otherwise; a failed
		// pack is not kept.
		int result = 1;
		CGestorPack pGestorCPK = new CGestorPack();
		if (pGestorCPK.Init(pszFile) == 0)
		{
			UnityEngine.Debug.Log(" - ADDED to add" + pszFile);
			m_listaCPK.AddLast(pGestorCPK);
			result = 0;
		}
		else
		{
			UnityEngine.Debug.Log(" - FAILED to add" + pszFile);
			pGestorCPK = null;
		}

		return result;
	}

	public string GetFullName(string pszFile, TTipoAcceso tipoAcceso)
	{
		string acCompleto = "";
		switch (tipoAcceso)
		{
			case TTipoAcceso.TA_INSTALLATION_RELATIVE:
				acCompleto = m_pszDirectorioInstalacion;
				break;
			case TTipoAcceso.TA_OUTPUTDIR:
				acCompleto = m_OutputDir;
				break;
		}
		// Plain concatenation: with directory "DATA/" and "A.TXT" the result is "DATA/A.TXT". An
		// unknown access type leaves the prefix empty.
		acCompleto += pszFile;
		return acCompleto;
	}

	public bool FileExists(string pszFile, TTipoAcceso tipoAcceso)
	{
		string acCompleto = GetFullName(pszFile, tipoAcceso);
		SYSFILE pFichero = new SYSFILE(acCompleto, SYSFILE.SYSOPENREAD);
		if (pFichero.IsOpen())
		{
			pFichero.Close();
			return true;
		}
		return false;
	}

	public int Length(string pszFile)
	{
		int result = -1;
		CFichero pFichero = Open(pszFile, TTipoOpen.READ, true);
		if (pFichero != null)
		{
			result = pFichero.Length();
			Close(pFichero);
		}

		return result;
	}

	public int LengthFullName(string pszFile)
	{
		int result = -1;
		CFichero pFichero = OpenFullName(pszFile, TTipoOpen.READ, true);
		if (pFichero != null)
		{
			result = pFichero.Length();
			Close(pFichero);
		}

		return result;
	}

	public bool GetEstaElCD()
	{
		return true;
	}

	private void BorraVars()
	{
	}

	private void LiberaVars()
	{
		m_listaCPK = new LinkedList<CGestorPack>();
	}

	public static ByteBuffer CargaFicheroAscii(string aFilename, TTipoAcceso tipoAcceso = TTipoAcceso.TA_INSTALLATION_RELATIVE)
	{
		CFichero pFichero = null;

		switch (tipoAcceso)
		{
			case TTipoAcceso.TA_INSTALLATION_RELATIVE:
				pFichero = Globals.g_pSistemaFicheros.Open(aFilename, TTipoOpen.READ);
				break;
			case TTipoAcceso.TA_OUTPUTDIR:
				pFichero = Globals.g_pSistemaFicheros.OpenOutputFile(aFilename, TTipoOpen.READ);
				break;
		}

		ByteBuffer buffer = new ByteBuffer();
		if (pFichero != null)
		{
			int size = pFichero.Length();
			// One extra byte is reserved and set to 0 after the data so the text reads as
			// zero-terminated: a 10-byte file fills indexes 0–9 and gets 0 at index 10. If nothing
			// opened, an empty buffer is returned.
			pFichero.Read(buffer.GetAddr(size + 1), size);
			buffer.PutU8(size, 0);
			Globals.g_pSistemaFicheros.Close(pFichero);
		}

		return buffer;
	}

	public enum TTipoAcceso
	{
		TA_INSTALLATION_RELATIVE,
		TA_OUTPUTDIR
	}

	public enum TTipoOpen
	{
		READ,
		WRITE
	}
}
