// Stand-in for TMPro (TextMeshPro): TMP_Text, TextMeshProUGUI and the text info; the text is parsed and laid out on a
// plain fixed-advance model (no glyphs, nothing drawn), so counts, lines and overflow follow the text and the rect.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	/// <summary>
	/// Every setter below only flags a rebuild, and GetParsedText or LateUpdate then runs
	/// ForceMeshUpdate. That call parses the text, lays it out on fixed cells, fills the shared
	/// TMP_TextInfo and passes any lines that do not fit on to a linked text.
	/// </summary>
	public class TMP_Asset : ScriptableObject { }
	public class TMP_SpriteAsset : TMP_Asset { }

	public struct TMP_CharacterInfo
	{
		public char character;
		public int index;
		public int lineNumber;
		public bool isVisible;
		public Vector3 topLeft, topRight, bottomLeft, bottomRight;
	}

	public struct TMP_WordInfo
	{
		public int firstCharacterIndex;
		public int lastCharacterIndex;
		public int characterCount;
	}

	public class TMP_TextInfo
	{
		public TMP_Text textComponent;
		public int characterCount;
		public int spaceCount;
		public int wordCount;
		public int lineCount;
		public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[8];
		public TMP_WordInfo[] wordInfo = new TMP_WordInfo[16];

		public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] protected string m_text = string.Empty;
		[SerializeField] protected float m_fontSize = 36;
		[SerializeField] protected float m_lineSpacing;
		[SerializeField] protected float m_characterSpacing;
		[SerializeField] protected bool m_enableWordWrapping = true;
		[SerializeField] protected bool m_isRichText = true;
		[SerializeField] protected TMP_SpriteAsset m_spriteAsset;
		[SerializeField] protected TMP_Text m_linkedTextComponent;
		protected int m_firstVisibleCharacter;
		protected bool m_havePropertiesChanged = true;
		protected TMP_TextInfo m_textInfo;
		string m_parsedText = string.Empty;

		public virtual string text { get => m_text; set { m_text = value ?? string.Empty; m_havePropertiesChanged = true; } }
		public float alpha { get => color.a; set { Color c = color; c.a = value; color = c; } }
		public float fontSize { get => m_fontSize; set { m_fontSize = value; m_havePropertiesChanged = true; } }
		public float lineSpacing { get => m_lineSpacing; set { m_lineSpacing = value; m_havePropertiesChanged = true; } }
		public float characterSpacing { get => m_characterSpacing; set { m_characterSpacing = value; m_havePropertiesChanged = true; } }
		public TMP_SpriteAsset spriteAsset { get => m_spriteAsset; set { m_spriteAsset = value; m_havePropertiesChanged = true; } }
		public TMP_Text linkedTextComponent { get => m_linkedTextComponent; set { m_linkedTextComponent = value; m_havePropertiesChanged = true; } }
		// The index, in the text, of the first character shown; an overflow (linked) text shows its source's text from there.
		public int firstVisibleCharacter { get => m_firstVisibleCharacter; set { m_firstVisibleCharacter = value; m_havePropertiesChanged = true; } }

		public TMP_TextInfo textInfo => m_textInfo ??= new TMP_TextInfo(this);

		// The characters laid out in this component, rich text tags left out.
		public string GetParsedText() { UpdateIfChanged(); return m_parsedText; }

		void UpdateIfChanged() { if (m_havePropertiesChanged) ForceMeshUpdate(); }

		// What a canvas rebuild would do at the end of the frame.
		protected virtual void LateUpdate() => UpdateIfChanged();

		/// <summary>
		/// Both arguments are ignored in this stub, which always rebuilds, active or not. In
		/// TextMeshPro they let an inactive object update and force the text to be parsed again.
		/// </summary>
		public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
		{
			m_havePropertiesChanged = false;
			TMP_TextInfo info = textInfo;
			List<int> source = ParseSource(out string chars);
			int start = 0;
			while (start < source.Count && source[start] < m_firstVisibleCharacter)
				start++;

			Rect r = rectTransform != null ? rectTransform.rect : default;
			float advance = m_fontSize * (0.5f + m_characterSpacing / 100f);
			float lineHeight = m_fontSize * (1.2f + m_lineSpacing / 100f);
			bool wrap = m_enableWordWrapping && r.width > 0;
			bool limit = m_linkedTextComponent != null && r.height > 0;

			int count = 0, line = 0, overflowAt = -1;
			float x = 0;
			for (int i = start; i < source.Count; i++)
			{
				char c = chars[i];
				if (count > 0 && info.characterInfo[count - 1].character == '\n')
				{
					line++;
					x = 0;
				}
				if (wrap && x + advance > r.width && x > 0 && c != ' ')
				{
					// Breaks before the word when it does not fit, else before this character.
					int w = count;
					while (w > 0 && info.characterInfo[w - 1].lineNumber == line && info.characterInfo[w - 1].character != ' ')
						w--;
					bool wordStartsLine = w == 0 || info.characterInfo[w - 1].lineNumber != line;
					line++;
					x = 0;
					if (!wordStartsLine)
						for (int k = w; k < count; k++)
						{
							Place(ref info.characterInfo[k], line, x, advance, lineHeight, r);
							x += advance;
						}
				}
				if (limit && (line + 1) * lineHeight > r.height)
				{
					// The line that does not fit goes whole to the linked text.
					int first = count;
					while (first > 0 && info.characterInfo[first - 1].lineNumber == line)
						first--;
					overflowAt = first < count ? info.characterInfo[first].index : source[i];
					count = first;
					break;
				}
				if (count == info.characterInfo.Length)
					System.Array.Resize(ref info.characterInfo, count * 2);
				info.characterInfo[count] = new TMP_CharacterInfo { character = c, index = source[i], isVisible = !char.IsWhiteSpace(c) };
				Place(ref info.characterInfo[count], line, x, advance, lineHeight, r);
				if (c != '\n')
					x += advance;
				count++;
			}

			info.characterCount = count;
			info.lineCount = count > 0 ? info.characterInfo[count - 1].lineNumber + 1 : 0;
			info.spaceCount = 0;
			info.wordCount = 0;
			var parsed = new StringBuilder(count);
			for (int i = 0; i < count; i++)
			{
				char c = info.characterInfo[i].character;
				parsed.Append(c);
				if (c == ' ')
					info.spaceCount++;
				if (!IsWordChar(c) || (i > 0 && IsWordChar(info.characterInfo[i - 1].character)))
					continue;
				int end = i;
				while (end + 1 < count && IsWordChar(info.characterInfo[end + 1].character))
					end++;
				if (info.wordCount == info.wordInfo.Length)
					System.Array.Resize(ref info.wordInfo, info.wordCount * 2);
				info.wordInfo[info.wordCount++] = new TMP_WordInfo { firstCharacterIndex = i, lastCharacterIndex = end, characterCount = end - i + 1 };
			}
			m_parsedText = parsed.ToString();

			// What does not fit goes on in the linked text, from the first character left out.
			if (m_linkedTextComponent != null && m_linkedTextComponent != this)
			{
				m_linkedTextComponent.m_text = m_text;
				m_linkedTextComponent.m_firstVisibleCharacter = overflowAt >= 0 ? overflowAt : m_text.Length;
				m_linkedTextComponent.ForceMeshUpdate();
			}
		}

		static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '\'';

		static void Place(ref TMP_CharacterInfo ci, int line, float x, float advance, float lineHeight, Rect r)
		{
			ci.lineNumber = line;
			float left = r.xMin + x, top = r.yMax - line * lineHeight, bottom = top - lineHeight;
			ci.topLeft = new Vector3(left, top, 0);
			ci.topRight = new Vector3(left + advance, top, 0);
			ci.bottomLeft = new Vector3(left, bottom, 0);
			ci.bottomRight = new Vector3(left + advance, bottom, 0);
		}

		// The characters of the text with their indices in it; rich text tags are left out, a sprite tag stands as one character.
		List<int> ParseSource(out string chars)
		{
			var idx = new List<int>(m_text.Length);
			var sb = new StringBuilder(m_text.Length);
			for (int i = 0; i < m_text.Length; i++)
			{
				char c = m_text[i];
				if (c == '<' && m_isRichText)
				{
					int close = m_text.IndexOf('>', i + 1);
					if (close > i && m_text.IndexOf('<', i + 1, close - i - 1) < 0)
					{
						if (string.Compare(m_text, i + 1, "sprite", 0, 6, System.StringComparison.OrdinalIgnoreCase) == 0)
						{
							idx.Add(i);
							sb.Append('\u25A1');
						}
						i = close;
						continue;
					}
				}
				if (c == '\r')
					continue;
				idx.Add(i);
				sb.Append(c);
			}
			chars = sb.ToString();
			return idx;
		}
	}

	public class TextMeshProUGUI : TMP_Text { }
}
