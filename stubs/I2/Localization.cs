// Stand-in for I2 Localization (I2.Loc): terms come from the language sources in
// LocalizationManager.Sources; with none loaded a term has no translation (null), as in the library.
// The global source loads when the manager starts, as the library loads its I2Languages asset: here
// I2Languages.txt in the data folder (Application.streamingAssetsPath), if it is there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
	[Serializable]
	public class LanguageData
	{
		public string Name;
		public string Code;
	}

	[Serializable]
	public class TermData
	{
		public string Term;
		// One translation per language of the source, in the order of its mLanguages.
		public string[] Languages = new string[0];
	}

	[Serializable]
	public class LanguageSourceData
	{
		public List<LanguageData> mLanguages = new List<LanguageData>();
		public List<TermData> mTerms = new List<TermData>();

		public int GetLanguageIndex(string language)
		{
			return mLanguages.FindIndex(l => string.Equals(l.Name, language, StringComparison.OrdinalIgnoreCase));
		}

		public TermData GetTermData(string term)
		{
			return mTerms.Find(t => t.Term == term);
		}

		// A spreadsheet of tab-separated columns, as the library imports one: the header "Key" and
		// a column for each language, "Name [code]"; then a line for each term and its translations.
		public void Import_TSV(string[] lines)
		{
			foreach (string language in lines[0].Split('\t').Skip(1))
			{
				int code = language.IndexOf(" [");
				mLanguages.Add(new LanguageData { Name = language.Substring(0, code), Code = language.Substring(code + 2).TrimEnd(']') });
			}
			foreach (string line in lines.Skip(1).Where(l => l.Length > 0))
			{
				string[] cells = line.Split('\t');
				mTerms.Add(new TermData { Term = cells[0], Languages = cells.Skip(1).ToArray() });
			}
		}
	}

	public static class LocalizationManager
	{
		public static List<LanguageSourceData> Sources = new List<LanguageSourceData>();

		static LocalizationManager()
		{
			string global = Path.Combine(Application.streamingAssetsPath, "I2Languages.txt");
			if (File.Exists(global))
			{
				LanguageSourceData source = new LanguageSourceData();
				source.Import_TSV(File.ReadAllLines(global));
				Sources.Add(source);
			}
		}

		static string mCurrentLanguage = "English";
		static string mLanguageCode = "en";

		public static string CurrentLanguage
		{
			get { return mCurrentLanguage; }
			set
			{
				mCurrentLanguage = value;
				LanguageData data = FindLanguage(l => string.Equals(l.Name, value, StringComparison.OrdinalIgnoreCase));
				if (data != null)
					mLanguageCode = data.Code;
			}
		}

		public static string CurrentLanguageCode
		{
			get { return mLanguageCode; }
			set
			{
				mLanguageCode = value;
				LanguageData data = FindLanguage(l => string.Equals(l.Code, value, StringComparison.OrdinalIgnoreCase));
				if (data != null)
					mCurrentLanguage = data.Name;
			}
		}

		static LanguageData FindLanguage(Predicate<LanguageData> match)
		{
			foreach (LanguageSourceData source in Sources)
			{
				LanguageData data = source.mLanguages.Find(match);
				if (data != null)
					return data;
			}
			return null;
		}

		// The translation of Term in the current language (or overrideLanguage), or null when no
		// source holds one. Right-to-left fixing and parameters are not applied.
		public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
			bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
		{
			string language = overrideLanguage ?? mCurrentLanguage;
			foreach (LanguageSourceData source in Sources)
			{
				TermData term = source.GetTermData(Term);
				int index = source.GetLanguageIndex(language);
				if (term != null && index >= 0 && index < term.Languages.Length && !string.IsNullOrEmpty(term.Languages[index]))
					return term.Languages[index];
			}
			return null;
		}

		// Every term of the sources, or only those of Category (the part before the last '/').
		public static List<string> GetTermsList(string Category = null)
		{
			List<string> terms = new List<string>();
			HashSet<string> seen = new HashSet<string>();
			foreach (LanguageSourceData source in Sources)
			{
				foreach (TermData term in source.mTerms)
				{
					int slash = term.Term.LastIndexOf('/');
					string category = slash > 0 ? term.Term.Substring(0, slash) : "Default";
					if ((Category == null || category == Category) && seen.Add(term.Term))
						terms.Add(term.Term);
				}
			}
			return terms;
		}
	}

	// Localizes the text component of its object; the game only finds these components.
	public class Localize : MonoBehaviour
	{
	}

	[Serializable]
	public struct LocalizedString
	{
		public string mTerm;

		public static implicit operator string(LocalizedString s)
		{
			return LocalizationManager.GetTranslation(s.mTerm);
		}
	}

	// The base of the localization settings storage. The game's own storage extends it unchanged and
	// nothing calls into it, so it has no members here.
	public abstract class I2BasePersistentStorage
	{
	}
}
