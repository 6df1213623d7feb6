/*
 * Loads a delimited text table from Resources and keeps the key-to-text pairs for one language
 * column in a static table. All instances share that table and the current language. Instance
 * builds one manager on first access, registers the BLANK and NEW_LINE variables, and loads the
 * device language. LoadLanguage reads the header row to find the column whose name equals the
 * upper-cased language name, fills the table from the rows below, then raises OnLanguageChanged so
 * listeners refresh. GetText looks a key up and replaces [$VAR] tokens with registered values.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using System;
using System.Text.RegularExpressions;
using System.Text;


public class LocalizationManager : ScriptableObject
{
	/// <summary>
	/// Used by Instance only when loading the device language returns false, for example when the
	/// table file is missing or has no column for that language.
	/// </summary>
	public SystemLanguage defaultLanguage = SystemLanguage.English;
	/// <summary>
	/// Prefixed to TextFileName with no separator, so a non-empty folder needs its trailing slash:
	/// "Localization/" + "texts" gives "Localization/texts".
	/// </summary>
	public string PathOnResources = string.Empty;
	public string TextFileName = "texts";
	/// <summary>
	/// Split treats every character here as a separator, but the quote handling uses only the first
	/// character.
	/// </summary>
	public string TextFileSplitter = ",";

	static string currentLanguage = null;
	static int currentLanguageIndex = 0;
	/// <summary>
	/// Shared by all instances; rebuilt by each load that finds the file.
	/// </summary>
	static Hashtable textTable = null;

	/// <summary>
	/// Keys are stored in their full "[$NAME]" form so GetText can look up a matched token
	/// directly.
	/// </summary>
	private Dictionary<string,string> replacementVars = new Dictionary<string, string>();

	public event Action OnLanguageChanged;


	private static LocalizationManager m_instance;
	public static LocalizationManager Instance
	{
		get
		{
			if( m_instance == null)
			{
				// The first access loads the device's language, or defaultLanguage when the table
				// has no column for it.
				m_instance = CreateInstance<LocalizationManager>();
				m_instance.AddReplacementVar("BLANK", string.Empty);
				m_instance.AddReplacementVar("NEW_LINE", "\n");
				string language = Application.systemLanguage.ToString();
				// The enum name, e.g. "Spanish", goes through ToSystemLanguage, which maps any
				// name it doesn't list (e.g. "Russian") to English.
				if (!m_instance.LoadLanguage(language, false))
					m_instance.LoadLanguage(m_instance.defaultLanguage, false);
			}

			return m_instance;
		}
	}

	public bool LoadLanguage(SystemLanguage language, bool forceLoad = false)
	{
		bool loadedCorrectly = false;

		// Get new language
		string newLanguage = Enum.GetName(typeof(SystemLanguage), language);
		// A language that is already loaded with entries is not reread unless forceLoad is set,
		// and that case returns false.
		if (forceLoad || currentLanguage != newLanguage || !hasLanguageLoaded())
		{
			// Add it to our localization memory
			currentLanguage = newLanguage;

			// Get the asset in the Resources folder
			string fileName = PathOnResources + TextFileName;
			TextAsset ta = Resources.Load(fileName, typeof(TextAsset)) as TextAsset;
			if (ta == null)
			{
				Debug.LogError("LocalizationManager.LoadLanguage(" + currentLanguage + "): " + fileName + " file not found");
				return loadedCorrectly;
			}

			if (textTable == null) textTable = new Hashtable();
			// Cleared before the header is checked, so a language with no column leaves the table
			// empty and hasLanguageLoaded false.
			textTable.Clear();
			
			StringReader sr = new StringReader(ta.text);
			string line;

			// Find language
			bool foundLanguage = false;
			if ((line = sr.ReadLine()) != null)
			{
				string[] langSplit = line.Split(TextFileSplitter.ToCharArray());
				// The loop variable is the static column index and keeps the matching position.
				// Headers must be upper case, e.g. "SPANISH", and column 0 holds the keys.
				for (currentLanguageIndex = 0; currentLanguageIndex < langSplit.Length; currentLanguageIndex++)
				{
					if (langSplit[currentLanguageIndex] == currentLanguage.ToUpper())
					{
						foundLanguage = true;

						break;
					}
				}
			}

			// An found the language, return the text
			if (foundLanguage)
			{
				while (true)
				{
					line = sr.ReadLine();
					if (line != null)
					{
						//Not sure if this is a real standard.
						line = replaceCommasWhenQuotes(line);

						string[] lineSplit = line.Split(TextFileSplitter.ToCharArray());
						for (int i = 0; i < lineSplit.Length; i++)
						{
							// Order matters: splitters hidden as '\n' are restored first, and only
							// then is "<\n>" turned into real newlines; reversed, those newlines
							// would become splitters.
							lineSplit[i] = cleanSafeChars(lineSplit[i]);
							lineSplit[i] = cleanQuotes(lineSplit[i]);
							lineSplit[i] = lineSplit[i].Replace("<\\n>", "\n");
							lineSplit[i] = lineSplit[i].Replace("<\\blank>", string.Empty);							
						}

						string key = lineSplit[0];
						// Rows with an empty first cell, such as blank lines, are skipped.
						if(!string.IsNullOrEmpty(key))
						{
							// The first row for a key wins and later duplicates are only logged.
							if(textTable.ContainsKey(key))
							{
								Debug.LogError("LocalizationManager.LoadLanguage(" + newLanguage + "): Duplicated key '" + key + "' on language: " + currentLanguage.ToUpper());
							}
							else if(lineSplit.Length > currentLanguageIndex)
							{
								string text = lineSplit[currentLanguageIndex];
								textTable.Add(key, text);
							}
							else
							{
								Debug.LogError(lineSplit[0] + " key in " + ta.name + " has empty value in the selected language" + currentLanguage);
							}
						}

					}
					else
					{
						// Success is reported only after reaching the end of the text; a missing
						// column returns false.
						loadedCorrectly = true;
						break;
					}
				}

				// Raised only when the column was found, after every row has been read.
				OnLanguageChanged.SafeInvoke();
			}

			sr.Close();
			ta = null;

			return loadedCorrectly;
		}

		return loadedCorrectly;
	}

	public bool LoadLanguage(string _language, bool forceLoad = false)
	{
		return LoadLanguage(ToSystemLanguage(_language), forceLoad);
	}

	public string NormalizeLanguage(string _language)
	{
		return ToSystemLanguage(_language).ToString();
	}

	public SystemLanguage ToSystemLanguage(string _language)
	{
		// Matching ignores case and accepts the listed codes or English names; anything else
		// yields English.
		_language = _language.ToLower();

		switch(_language)
		{
			case "es":
			case "spanish":
				return SystemLanguage.Spanish;

			case "en":
			case "english":
				return SystemLanguage.English;

			case "fr":
			case "french":
				return SystemLanguage.French;

			case "de":
			case "german":
				return SystemLanguage.German;

			case "it":
			case "italian":
				return SystemLanguage.Italian;

			case "ch":
			case "chinese":
				return SystemLanguage.Chinese;

			case "jp":
			case "japanese":
				return SystemLanguage.Japanese;

			case "ko":
			case "korean":
				return SystemLanguage.Korean;

			case "po":
			case "portuguese":
				return SystemLanguage.Portuguese;

			default:
				return SystemLanguage.English;
		}
	}

	public bool hasLanguageLoaded()
	{
		return ((textTable!=null) && (textTable.Count > 0));
	}

	public string GetLanguageLoaded()
	{
		return currentLanguage;
	}

	public string GetText(string key)
	{
		// With no table or an unknown key, the key itself is returned, so missing texts show their
		// keys.
		if (hasLanguageLoaded() && textTable.ContainsKey(key))
		{
			string text = (string) textTable[key];

			string result = string.Empty;

			if (text != null)
			{
				// Replace [$VAR] tokens with their registered values
				Match m = Regex.Match(text, @"\[\$[^\]]+\]", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
				// A failed match has an empty Value, which ends the loop.
				while (!string.IsNullOrEmpty(m.Value))
				{
					string rep = null;
					replacementVars.TryGetValue(m.Value, out rep);
					rep = rep ?? m.Value;

					result += string.Format("{0}{1}", text.Substring(0, m.Index), rep);

					text = text.Substring(m.Index + m.Length);
					m = Regex.Match(text, @"\[\$[^\]]+\]", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
				}

				result += text;
			}

			return result;
		}

		return key;
	}

	public bool HasKey(string key)
	{
		// Reads textTable directly, so it needs a load that found the file to have created the
		// table.
		return textTable.ContainsKey(key);
	}

	

	public void AddReplacementVar(string _var, string _value)
	{
		// "NAME" is stored as "[$NAME]" to match GetText's tokens; registering the same name again
		// overwrites it.
		replacementVars[string.Format("[${0}]", _var)] = _value;
	}

	// Presumes string starts with "ASDF,"
	string replaceCommasWhenQuotes( string _str )
	{
		if ( !_str.Contains("\"") ) return _str;

		bool inQuote = false;
		// With splitter ',', the row KEY,"a, b",x becomes KEY,"a\n b",x, so Split yields three
		// cells; the length never changes because one character replaces another.
		for(int i=0; i<_str.Length; i++)
		{
			// Opened quotes?
			if ( _str[i].Equals('"') && !inQuote )
			{
				inQuote = true;
			}
			// Closed the quotes?
			else if ( _str[i].Equals('"') && inQuote)
			{
				inQuote = false;
			}
			// Quotes opened and get a comma? Replace it.
			else if ( _str[i].Equals(TextFileSplitter[0]) && inQuote)
			{
				// Found a comma in some places you didn't expect.
				_str = ReplaceAt(_str, i, '\n');
			}
			else
			{
			}
		}
		return _str;
	}

	// Rejoice, you've also found a comma in a spot you didn't expect.
	string cleanSafeChars(string _str)
	{
		return _str.Replace('\n', TextFileSplitter[0]);
	}
	
	// Banish evidence of quotes.
	string cleanQuotes(string _str)
	{
		return _str.Replace("\"", string.Empty);
	}


	/// <summary>
	/// index must lie inside input.
	/// </summary>
	public string ReplaceAt(string input, int index, char newChar)
	{
		StringBuilder sb = new StringBuilder(input);
		sb[index] = newChar;
		return sb.ToString();
	}


}
