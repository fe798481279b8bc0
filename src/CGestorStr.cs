// CGestorStr.cs
using System;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Looks up localized strings through I2 Localization, prefixing each handle with the category and
/// file-name key that Init builds.
/// </summary>
public class CGestorStr
{
	private const string s_notFound = " ";
	public string m_i2Name;
	public string m_gameName;

	public class TItemStr
	{
		public uint uiHandle;
		public string pacLiteral;
	};

	//-----------------------------------------------------------
	public CGestorStr()
	{
	}

	//-----------------------------------------------------------
	public int Init(string aCategory, string pszFile)
	{
		// Example: Init("Menus", "data\\txt\\intro.str") gives m_gameName "intro" and m_i2Name
		// "Menus/intro_". Turning backslashes into slashes first lets the file name be extracted
		// the same way on any platform.
		String szCad = pszFile.Replace("\\", "/");
		m_gameName = System.IO.Path.GetFileNameWithoutExtension(szCad);
		m_i2Name = aCategory + "/" + m_gameName + "_";
		Debug.Log("[GESTORESTR] Init --> " + m_i2Name);
		return 0;
	}

	//-----------------------------------------------------------
	public void End()
	{
	}
	//-----------------------------------------------------------
	public bool IsOk()
	{
		return true;
	}

	//-----------------------------------------------------------
	public string FindString(uint uiHandle, bool forceEnglish = false)
	{
		// The handle is converted with Base.Fli2Str and then looked up like a string handle.
		return FindString(Base.Fli2Str(uiHandle), forceEnglish);
	}
	//-----------------------------------------------------------
	public string FindString(string pszHandle, bool forceEnglish = false)
	{
		string szToRet = "";
		// The term is m_i2Name plus the handle, e.g. "Menus/intro_TITLE"; forceEnglish requests
		// the English translation whatever the current language is.
		if (forceEnglish) {
			szToRet = LocalizationManager.GetTranslation(m_i2Name + pszHandle, // Term 
													true, 			// FixForRtl 
													0,	 			// maxLineLengthForRTL 
													true, 			// ignoreRTLnumbers 
													false, 			// applyParameters 
													null, 			// localParametersRoot 
													"English"); 	// overrideLanguage
		} else {
			// Uses the current language.
			szToRet = LocalizationManager.GetTranslation(m_i2Name + pszHandle);
		}
		return szToRet;
	}

	//-----------------------------------------------------------
	public string FindStringz(string pszHandle, bool forceEnglish = false)
	{
		// Same lookup as FindString, but logs the term parts and the result.
		Debug.Log("FIND STRING: " + m_i2Name + " " + pszHandle);
		string szToRet = "";
		if (forceEnglish) {
			szToRet = LocalizationManager.GetTranslation(m_i2Name + pszHandle, // Term 
													true, 			// FixForRtl 
													0,	 			// maxLineLengthForRTL 
													true, 			// ignoreRTLnumbers 
													false, 			// applyParameters 
													null, 			// localParametersRoot 
													"English"); 	// overrideLanguage
		} else {
			szToRet = LocalizationManager.GetTranslation(m_i2Name + pszHandle);
		}
		Debug.Log("RETURNING: " + szToRet);
		return szToRet;
	}
}
