/*
 * Keeps a cached, date-sorted catalogue of save-file headers and wraps file access under Unity's
 * persistent data path. Metadata reads or writes a short header (version word, directory, mission,
 * date text, breadcrumb flags, difficulty) through the SavR/ISavRW reader-writer. RefreshSlots
 * rebuilds the quick, normal and combined lists while the dirty flag is set, either by scanning
 * every slot file or by reloading the one slot named through SetSaveSlotsDirty(type, slot). The
 * GetNum… and Get…Slot accessors call RefreshSlots first, so a dirty mark takes effect on the next
 * read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using System.IO.Compression;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

/*
 *  UNITY SaveData
 *  SAVE DATA - EVERYTHING
 *  
 */
public static class UnitySaveData 
{
	/// <summary>
	/// GetTypeOfFile picks this from the filename extension.
	/// </summary>
	public enum SaveFileType
	{
		Configuration,
		UserSettings,
		SaveGame
	};

	/// <summary>
	/// Header of one save file, compared so that valid entries sort newest first and invalid ones
	/// last.
	/// </summary>
	public class Metadata : System.IComparable
	{
		public string		m_filename;
		public uint			m_version;
		public string		m_directory;
		public string		m_mission;
		public string		m_info;
		public uint			m_breadcrumbs;
		public uint			m_difficulty;
		public System.DateTime m_dateTime;

		/// <summary>
		/// Reads the fields in the same order Serialise writes them. m_version ends as 0 when the
		/// file is missing, carries an unrecognised version, or ends right after the header.
		/// </summary>
		public void LoadFromFile( string aFilename )
		{
		
			// Reset before the existence check, so a missing file leaves IsValid false.
			m_version		= 0;
			m_filename		= aFilename;

			if ( UnitySaveData.Exists( aFilename ) ) 
			{
				// lee en buffer
				SavR lpRW = new SavR( aFilename );	  
				m_version = lpRW.savType( SAVE_GAME_VERSION_CURRENT );

				// The remaining fields are read only for a recognised version, since an unknown
				// layout would be misread.
				if ( IsValid() ) 
				{
					m_directory  = lpRW.savType( "" ); 
					m_mission    = lpRW.savType( "" ); 
					m_info       = lpRW.savType( "" ); 
					m_breadcrumbs= lpRW.savType( (uint)0 ); 
					m_difficulty = lpRW.savType( (uint)0 );

					try
					{
						// m_info is the text Serialise wrote with this same pattern, with two
						// spaces between date and time. If that fails, a culture-based parse is
						// tried, then the current time is used.
						m_dateTime = System.DateTime.ParseExact( m_info, "dd/MM/yy  HH:mm:ss", null );								
					}
					catch ( Exception e )
					{
						Debug.LogWarning( "[SAVEDATA] Parse invalid date time --> " + aFilename );
						try
						{
							// Parse using System.DateTime.TryParse
							if( ! System.DateTime.TryParse( m_info, out m_dateTime ) )
								m_dateTime = GetCurrentDateTime();
						}
						catch( Exception e2 )
						{
							m_dateTime = GetCurrentDateTime();
						}
					}

					// Nothing after the header means the file is treated as invalid.
					if ( lpRW.IsEof() )
					{
						m_version = 0;
					}
				}
				else
				{
					Debug.LogWarning( "[SAVEDATA] File is invalid --> " + aFilename );
				}

				lpRW.End();
			} 
			else 
			{
				Debug.LogWarning( "[SAVEDATA] File doesn't exist --> " + aFilename );
			}
		}

		System.DateTime GetCurrentDateTime()
		{
			System.DateTime lp_pTimeStamp = System.DateTime.Now;
			return lp_pTimeStamp;
		}

		/// <summary>
		/// Runs the same field sequence for reading and writing. When writing, values come from
		/// global game state and the current time. When reading, the write-side expressions are
		/// only arguments and the stored values come back.
		/// </summary>
		public void Serialise( ISavRW _pRW )
		{
			// Writing stamps the current version; reading returns the file's version word.
			m_version = _pRW.savType( SAVE_GAME_VERSION_CURRENT );

			if ( IsValid() ) 
			{
				// Stamped before GetDateString on the m_info line, so the written text is the
				// moment of saving.
				m_dateTime   = GetCurrentDateTime();
				m_directory  = _pRW.savType( _pRW.IsWriting() ? Globals.g_pGlobalInfo.GetDirectorio() : "" ); 
				m_mission    = _pRW.savType( _pRW.IsWriting() ? Globals.g_pGlobalInfo.GetMision() : "" ); 
				m_info       = _pRW.savType( GetDateString() ); 
				m_breadcrumbs= _pRW.savType( GameToUnity.BreadcrumbBufferedFlags() ); 
				m_difficulty = _pRW.savType( (uint)OriginalGameOptions.Difficulty );
			}
			else
			{
				m_version = 0;
			}

			// A read that reaches the end right after the header leaves the entry invalid.
			if ( _pRW.IsReading() && _pRW.IsEof() )
			{
				m_version = 0;
			}
		}

		/// <summary>
		/// If formatting with the current culture throws or yields empty text, formats again with
		/// the invariant culture.
		/// </summary>
		string GetDateString( System.DateTime dt )
		{
			string lp_sDateString = null;
			try
			{
				lp_sDateString = dt.ToString( "dd/MM/yy  HH:mm:ss" );
			}
			catch( Exception e )
			{
				Debug.LogWarning( "[SAVEDATE] GetDateString DT error!!!" );
			}
			if ( String.IsNullOrEmpty( lp_sDateString ) )
			{
				return dt.ToString( "dd/MM/yy  HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture );
			}
			else
			{
				return lp_sDateString;
			}
	    }

		/// <summary>
		/// Same fallback as the overload above, applied to m_dateTime.
		/// </summary>
		string GetDateString()
		{
			string lp_sDateString = null;

			try
			{
				lp_sDateString = m_dateTime.ToString( "dd/MM/yy  HH:mm:ss" );
			}
			catch( Exception e )
			{
				Debug.LogWarning( "[SAVEDATE] GetDateString failed!!!" );
			}
			if ( String.IsNullOrEmpty( lp_sDateString ) )
			{
				return m_dateTime.ToString( "dd/MM/yy  HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture );
			}
			else
			{
				return lp_sDateString;
			}
	    }

	    /// <summary>
	    /// SAVE_GAME_VERSION4 equals SAVE_GAME_VERSION_CURRENT, so it passes as well;
	    /// PERFILES_VERSION does not.
	    /// </summary>
	    public bool IsValid()
	    {
			return m_version == SAVE_GAME_VERSION1 || m_version == SAVE_GAME_VERSION2 || m_version == SAVE_GAME_VERSION3 || m_version == SAVE_GAME_VERSION_CURRENT;
	    }

	    public bool IsVersion( uint aVersion )
	    {
			return m_version == aVersion;
	    }

		/// <summary>
		/// The upper 24 bits must match exactly and the low byte must be at least the given one.
		/// SAVE_GAME_VERSION3 checked against SAVE_GAME_VERSION2 gives 0x32 &gt;= 0x31, so it is
		/// true; the reverse is false.
		/// </summary>
		public bool IsVersionOrLaater( uint aVersion )
		{
			return (m_version & ~(uint)255) == (aVersion & ~(uint)255) && (m_version & 255) >= (aVersion & 255);
		}

		// order by date (not filename)
		public int CompareTo(object obj)
		{
			// Returns 1 when both are valid and the other is newer, or when this one is invalid.
			// Every other case gives -1, including equal dates and an invalid other, so 0 is never
			// returned.
			if (obj != null)
			{
				Metadata aMeta = obj as Metadata;
				if ( aMeta != null )
				{
					if ( IsValid() && aMeta.IsValid() )
					{
						if ( aMeta.m_dateTime > m_dateTime )
						{
							return 1;
						}
					}
				}
			}
			if ( ! IsValid() )
			{
				return 1;       // !valid! -->  always last
			}
			return -1;          // more recent first
		}

	};

	/// <summary>
	/// Compared as whole 32-bit words. SAVE_GAME_VERSION_CURRENT is what Serialise writes.
	/// </summary>
	public const uint	PERFILES_VERSION = 0x50455231;
	public const uint	SAVE_GAME_VERSION1 = 0x474D3430;
	public const uint   SAVE_GAME_VERSION2 = 0x474D3431;
	public const uint   SAVE_GAME_VERSION3 = 0x474D3432;
	public const uint   SAVE_GAME_VERSION4 = 0x474D3433;
	public const uint   SAVE_GAME_VERSION_CURRENT = 0x474D3433;   // THIS IS SAVE FILE VERSION

	/// <summary>
	/// RefreshSlots reads exactly this many files of each kind.
	/// </summary>
	private const int	NUM_QUICK_SAVE_SLOTS  =  3;
	private const int	NUM_NORMAL_SAVE_SLOTS = 20;

	/// <summary>
	/// Starts true so the first access scans every file. s_slotNum of -1 asks for a full rescan; 0
	/// or above asks to reload only that slot of type s_slotType.
	/// </summary>
	static bool			s_slotsDirty      = true;
	public static int		s_slotNum         = -1;
	private static LoadSaveSlot.SlotType     s_slotType;
	static List<Metadata>	s_quickSaveSlots  = new List<Metadata>();
	static List<Metadata>	s_normalSaveSlots = new List<Metadata>();
	static List<Metadata>	s_allSaveSlots    = new List<Metadata>();

	/// <summary>
	/// Every relative save name resolves under Application.persistentDataPath.
	/// </summary>
	public static string GetUnityName( string aFilename )
	{
		return Application.persistentDataPath + "/" + aFilename;
	}

	public static bool Exists( string aFilename )
	{
		return File.Exists( GetUnityName( aFilename ) );
	}

	public static void Delete( string aFilename )
	{
		string lpPath = GetUnityName( aFilename );

		if ( File.Exists( lpPath ) ) 
		{
			try
			{
				// Any delete error is swallowed, leaving the file in place.
				File.Delete( lpPath );
			}
			catch ( Exception e )
			{
			}
		}
	}

	/// <summary>
	/// Uses the path as given, not through GetUnityName, and returns an empty array on any failure.
	/// </summary>
	public static byte[] ReadFile( string aFilename )
	{
		try
		{
			return File.ReadAllBytes( aFilename );
		}
		catch ( Exception e )
		{
			return new byte[ 0 ];
		}
	}

	public static void SavePlayerPrefs()
	{
	}

	/// <summary>
	/// FileMode.Create truncates or creates the file. Because the method is async void, a .SAV
	/// write may still be in progress when the call returns, and callers cannot await it.
	/// </summary>
	public static async void WriteFile( string aFilename, byte[] aBuffer )
	{
		Debug.Log("[UNITYSAVEDATA] Write --> "+ aFilename);

		FileStream fileStream = new FileStream(aFilename, FileMode.Create, FileAccess.Write);
		if (GetTypeOfFile(aFilename) == UnitySaveData.SaveFileType.SaveGame)
		{
			await fileStream.WriteAsync(aBuffer, 0, aBuffer.Length);
		}
		else
		{
			fileStream.Write(aBuffer, 0, aBuffer.Length);
		}
		fileStream.Close();
	}

	public static SaveFileType GetTypeOfFile( string aFilename )
	{
		// String.EndsWith here is case-sensitive, so ".sav" falls through to UserSettings.
		if ( aFilename.EndsWith( @".SAV" ) )
		{
			return SaveFileType.SaveGame;
		}
		else if ( aFilename.EndsWith( @".CFG" ) )
		{
			return SaveFileType.Configuration;
		}
		else
		{
			return SaveFileType.UserSettings;
		}
	}

	public static ByteBuffer Load( string aFilename )
	{
		ByteBuffer lpBuffer = new ByteBuffer();
		string lpPath = GetUnityName( aFilename );
		lpBuffer.LoadUnityFile( lpPath );
		return lpBuffer;
	}

	public static void Save( string aFilename, ByteBuffer aBuffer )
	{
		string			lpPath = GetUnityName( aFilename );
		aBuffer.SaveUnityFile( lpPath );
	}

	/// <summary>
	/// Fixed capacities; unlike the counts below, this does not refresh.
	/// </summary>
	public static int GetQuickSaveSlots()
	{
		return NUM_QUICK_SAVE_SLOTS;
	}

	public static int GetNormalSaveSlots()
	{
		return NUM_NORMAL_SAVE_SLOTS;
	}

	// LIMITED
	public static int GetNumQuickSaveSlots()
	{
		// After a full scan this is always 3, because every slot adds an entry even when its file
		// is missing.
		RefreshSlots();
		return s_quickSaveSlots.Count;
	}

	// LIMITED
	public static int GetNumNormalSaveSlots()
	{
		RefreshSlots();
		return s_normalSaveSlots.Count;
	}

	// LIMITED
	public static int GetNumAllSavesSlots()
	{
		RefreshSlots();
		return s_allSaveSlots.Count;
	}

	/// <summary>
	/// Indices follow the sorted order, not slot file numbers; an out-of-range index throws.
	/// </summary>
	public static Metadata GetQuickSaveSlot( int anIndex )
	{
		RefreshSlots();
		return s_quickSaveSlots[ anIndex ];
	}
	
	public static Metadata GetNormalSaveSlot( int anIndex )
	{
		RefreshSlots();
		return s_normalSaveSlots[ anIndex ];
	}

	public static Metadata GetAllSavesSlot( int anIndex )
	{
		RefreshSlots();
		return s_allSaveSlots[ anIndex ];
	}

	public static void SetSaveSlotsDirty()
	{
		// Acts only when the lists are clean or a single-slot reload is pending, turning the
		// latter into a full rescan; an already pending full rescan is left unchanged.
		if ( s_slotsDirty == false || s_slotNum >= 0 )
		{
			Debug.Log( "[SAVE] Request Refresh all slots" );
			s_slotsDirty = true;
			s_slotNum = -1;
		}
	}

	/// <summary>
	/// Replaces any pending full rescan with a reload of just this slot.
	/// </summary>
	public static void SetSaveSlotsDirty(LoadSaveSlot.SlotType i_slotType, int i_slot)
	{
		s_slotsDirty = true;
		s_slotType = i_slotType;
		s_slotNum = i_slot;
	}

	public static void RefreshSlots()
	{
		if ( s_slotsDirty )
		{
			// A single-slot refresh replaces the entry for the slot's file, so it assumes the lists already hold a full
			// scan and leaves their order and the combined list as they were.
			if (s_slotNum >= 0)
			{
				// Cleared first, so this single reload runs once per request.
				s_slotsDirty = false;

				if (s_slotType == LoadSaveSlot.SlotType.Quick)
				{
					string lp_nameFileQuickSave = Globals.g_pGlobalInfo.GetNameFileQSave(s_slotNum);
					Debug.Log("[SAVE] Refresh single QUICK slot: " + s_slotNum + " - file: " + lp_nameFileQuickSave);
					Metadata lpMetaData = new Metadata();
					lpMetaData.LoadFromFile(lp_nameFileQuickSave);
					ReplaceSlot(s_quickSaveSlots, s_slotNum, lpMetaData);
				}
				if (s_slotType == LoadSaveSlot.SlotType.Normal)
				{
					// For normal slots the name comes from the list entry at that position, which
					// after sorting need not be slot file s_slotNum.
					string lp_nameFileSlot = s_normalSaveSlots[s_slotNum].m_filename;
					Debug.Log("[SAVE] Refresh single NORMAL slot: " + s_slotNum + " - file: " + lp_nameFileSlot);
					Metadata lpMetaData = new Metadata();
					lpMetaData.LoadFromFile(lp_nameFileSlot);
					ReplaceSlot(s_normalSaveSlots, s_slotNum, lpMetaData);
				}
			}
			else
			{
				Debug.Log("[SAVE] Refresh slots");

				s_slotsDirty      = false;

				s_quickSaveSlots.Clear( );
				s_normalSaveSlots.Clear( );

				// Missing or invalid files still get an entry, and sorting places them last.
				for ( int lp_iFileSlot = 0; lp_iFileSlot < NUM_QUICK_SAVE_SLOTS; ++lp_iFileSlot )
				{
					string lp_nameFileQuickSave = Globals.g_pGlobalInfo.GetNameFileQSave( lp_iFileSlot );
					Metadata lpMetaData = new Metadata( );
					lpMetaData.LoadFromFile( lp_nameFileQuickSave );
					s_quickSaveSlots.Add( lpMetaData );
				}

				for ( int lp_iFileSlot = 0; lp_iFileSlot < NUM_NORMAL_SAVE_SLOTS ; ++lp_iFileSlot )
				{
					string lp_nameFileSlot = Globals.g_pGlobalInfo.GetNameFileSlot( lp_iFileSlot );
					Metadata lpMetaData    = new Metadata( );
					lpMetaData.LoadFromFile( lp_nameFileSlot );
					s_normalSaveSlots.Add( lpMetaData );
				}

				// Each list is sorted, then the two are merged and sorted again, so the combined
				// list is newest first across both kinds.
				s_normalSaveSlots.Sort();
				s_quickSaveSlots.Sort();

				s_allSaveSlots.Clear();
				s_allSaveSlots.AddRange( s_quickSaveSlots );
				s_allSaveSlots.AddRange( s_normalSaveSlots );
				s_allSaveSlots.Sort();
			}
		}
	}

	private static void ReplaceSlot( List<Metadata> aList, int aSlot, Metadata aMeta )
	{
		// Matching by filename finds the entry wherever sorting moved it. For example, if quick
		// slot 2's file sits at index 0, index 0 is replaced; the given slot index is used only
		// when no entry matches.
		int lpIndex = aList.FindIndex( m => m.m_filename == aMeta.m_filename );
		aList[ lpIndex >= 0 ? lpIndex : aSlot ] = aMeta;
	}

	/// <summary>
	/// Reloads one slot at once from the caller's filename and clears the dirty flag, dropping any
	/// pending full rescan. A negative slot does nothing.
	/// </summary>
	public static void RefreshSingleSlot(int i_slotNum, LoadSaveSlot.SlotType i_slotType, string locFilename )
    {
		if (i_slotNum >= 0)
		{
			s_slotsDirty = false;

			if (i_slotType == LoadSaveSlot.SlotType.Quick)
			{
				Debug.Log("[SAVE] Refresh single QUICK slot: " + i_slotNum + " - file: " + locFilename);
				Metadata lpMetaData = new Metadata();
				lpMetaData.LoadFromFile(locFilename);
				ReplaceSlot(s_quickSaveSlots, i_slotNum, lpMetaData);
			}

			if (i_slotType == LoadSaveSlot.SlotType.Normal)
			{
				Debug.Log("[SAVE] Refresh single NORMAL slot: " + i_slotNum + " - file: " + locFilename);
				Metadata lpMetaData = new Metadata();
				lpMetaData.LoadFromFile(locFilename);
				ReplaceSlot(s_normalSaveSlots, i_slotNum, lpMetaData);
			}

			if (i_slotType == LoadSaveSlot.SlotType.Latest)
			{
				Debug.Log("[SAVE] Refresh single LATEST slot: " + i_slotNum + " - file: " + locFilename);
				Metadata lpMetaData = new Metadata();
				lpMetaData.LoadFromFile(locFilename);
				// Latest writes straight into the combined list at that index, leaving the quick
				// and normal lists untouched.
				s_allSaveSlots[i_slotNum] = lpMetaData;
			}

		}
	}
}
