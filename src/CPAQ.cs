/*
 * Reads a pack file's index and serves byte ranges of its stored files. CGestorPack.Init opens the
 * pack and reads a count followed by that many fixed 72-byte UnityPackEntry records, then maps the
 * hash of each entry's name to a PAQ_CFichero holding that file's offset and size. Callers look up
 * an entry with Find and pass its offset and size to ReadFilePack. ReadFilePack remembers the
 * current file position so that reads that follow on directly from the previous one do not seek.
 * The static StringBuilder on PAQ_CFichero is shared scratch space for decoding entry names.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

// ----------------------------------------------------------------------------------------------------
//  CPAQ_CFichero
public class PAQ_CFichero {
    /// <summary>
    /// Empty after BorraVars or LiberaVars; IsEqual returns false whenever it is empty.
    /// </summary>
    public string 	m_pcName;
    public int 		m_iOffset;
    public int 		m_iTamano;

    private bool 	m_bOk;

    public PAQ_CFichero()
    {
        m_bOk = false;
    }

    //	Init
    public int Init(string pszName, int _iOffset, int _iTamano)
    {
        End();

        BorraVars();

        m_pcName = pszName;
        m_iOffset = _iOffset;
        m_iTamano = _iTamano;

        m_bOk = true;
        return 0; // exito
    }

    public void End() {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }
    public bool IsOk() { return m_bOk; }

    public bool IsEqual(string pszFile) {
        if (m_pcName.Length > 0 && Base.strcmp(m_pcName, pszFile) == 0)
            return true;
        return false;
    }

    //	Privado
    private void BorraVars() {
        m_pcName		= "";
        m_iOffset		= 0;
        m_iTamano		= 0;
    }
    private void LiberaVars() {
        // nombre es una referencia unicamente
        m_pcName = "";
    }

    /// <summary>
    /// Shared buffer that UnityPackEntry.GetName clears and refills on each call; InitUnityPackFile
    /// must create it before any name is decoded.
    /// </summary>
    public static StringBuilder s_stringBuilder;
}

// ----------------------------------------------------------------------------------------------------
//  CGestorPack
public class CGestorPack {
    private string 		m_filename;
    private CFichero 	m_pFile;
    /// <summary>
    /// Cached file position; it tracks only reads made through ReadFilePack.
    /// </summary>
    private int 		m_iOffsetActual;
    private bool 		m_bOk;
    private bool 		m_bComprobarHayCD		= false;
    private Dictionary<int, PAQ_CFichero> m_fileLookup;

    //	Constructor y Destructor de la clase
    public CGestorPack()
    {
        m_bOk = false;
    }

    //	Init
    public int Init(string pszFilePack)
    {
        int iRet = 0;

        End();
        BorraVars();

        //	Abre el pack
        m_filename = pszFilePack;
        // Opening the pack with OpenFullName returning null makes Init return 1 and leaves m_bOk
        // false.
        m_pFile = Globals.g_pSistemaFicheros.OpenFullName(pszFilePack, CSistemaFicheros.TTipoOpen.READ, true);
        if (m_pFile != null)
        {
            InitUnityPackFile();
            // Rewinds after the index has been read so the real position matches the
            // m_iOffsetActual of 0 set by BorraVars.
            m_pFile.Seek(0, CFichero.TTipoSeek.SET);

            if (iRet == 0)
            {
                m_bOk = true;   // exito
            }
            else
            {
                LiberaVars();
            }
        }
        else
        {
            iRet = 1;
        }

        return iRet;
    }

    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }
    public bool IsOk() { return m_bOk; }

    /// <summary>
    /// Looks up by StringHash of the name, so the query must match the stored name exactly. Names
    /// with equal hashes resolve to one entry. Requires a successful Init, which builds the map.
    /// </summary>
    public PAQ_CFichero Find(string pszFile)
    {
        if (!m_fileLookup.TryGetValue(Globals.StringHash(pszFile), out PAQ_CFichero result))
            result = null;
        return result;
    }

    /// <summary>
    /// Seeks only when the requested offset differs from the cached position, then advances the
    /// cache by the bytes actually read. Example: reading 100 bytes at 0 leaves the cache at 100,
    /// so a following read at 100 does not seek.
    /// </summary>
    public int ReadFilePack(int iOffset, byte[] pDestino, int iTamano)
    {
        if (iOffset != m_iOffsetActual)
        {
            m_pFile.Seek(iOffset, CFichero.TTipoSeek.SET);
            m_iOffsetActual = iOffset;
        }
        int result = m_pFile.Read(pDestino, iTamano);
        m_iOffsetActual += result;

        return result;
    }

    public CFichero GetFichero() { return m_pFile; }
    public string GetFilename() { return m_filename; }

    private void BorraVars()
    {
        m_pFile				= null;
        m_iOffsetActual		= 0;
        m_bComprobarHayCD	= false;
    }
    private void LiberaVars()
    {
        m_fileLookup = null;

        if (m_pFile != null)
        {
            Globals.g_pSistemaFicheros.Close(m_pFile);
        }
        m_pFile	= null;
    }

    /// <summary>
    /// Index layout: one int count, then count 72-byte records. Dictionary.Add throws if two names
    /// hash to the same key.
    /// </summary>
    private void InitUnityPackFile()
    {
        PAQ_CFichero.s_stringBuilder = new StringBuilder();
        m_fileLookup = new Dictionary<int, PAQ_CFichero>();

        var fileCount = m_pFile.ReadInt();
        var buffer = new byte[UnityPackEntry.SIZE];

        for (int i = 0; i < fileCount; i++)
        {
            m_pFile.Read(buffer, UnityPackEntry.SIZE);
            var entry = UnityPackEntry.FromArray(buffer);
            var uppercaseName = entry.GetName();

            var cFichero = new PAQ_CFichero();
            // Entries built here carry only offset and size; lookups go through the hash key
            // rather than the name.
            cFichero.m_pcName = null;
            cFichero.m_iOffset = entry.m_offset;
            cFichero.m_iTamano = entry.m_size;

            m_fileLookup.Add(Globals.StringHash(uppercaseName), cFichero);
        }
    }
}

// ----------------------------------------------------------------------------------------------------
//  UnityPackEntry

[StructLayout(LayoutKind.Explicit)]
public struct UnityPackEntry 
{
    /// <summary>
    /// Matches the explicit layout: 64 name bytes, then size at byte 64 and offset at byte 68, each
    /// a 4-byte int.
    /// </summary>
    public const int SIZE = 72;

    [FieldOffset(0), MarshalAs(UnmanagedType.ByValArray, SizeConst=64)] public byte[] m_name;
    [FieldOffset(64)] public int m_size;
    [FieldOffset(68)] public int m_offset;

    /// <summary>
    /// Copies the first SizeOf bytes of anArray into unmanaged memory and marshals them into the
    /// struct; anArray must be at least that long.
    /// </summary>
    public static UnityPackEntry FromArray (byte[] anArray)
    {
        UnityPackEntry result;
        result = new UnityPackEntry();
        int thisSize = Marshal.SizeOf(result);
        System.IntPtr ptrEntry = Marshal.AllocHGlobal(thisSize);
        Marshal.Copy(anArray, 0, ptrEntry, thisSize);
        result = (UnityPackEntry)Marshal.PtrToStructure(ptrEntry, result.GetType());
        Marshal.FreeHGlobal(ptrEntry);
        return result;
    }

    /// <summary>
    /// Converts bytes to chars one by one up to the first zero byte or 64 bytes, whichever comes
    /// first. The result is a new string, so it is unaffected when the shared builder is reused.
    /// </summary>
    public string GetName ()
    {
        PAQ_CFichero.s_stringBuilder.Clear();
        for (int i = 0; i < 64 && m_name[i] != 0; i++)
            PAQ_CFichero.s_stringBuilder.Append((char)m_name[i]);
        return PAQ_CFichero.s_stringBuilder.ToString();
    }
}
