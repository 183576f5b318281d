/*
 * Keeps one table of localized strings for the device language and picks a matching font. The
 * first instance persists across scenes and loads the system language in Awake; GetInstance
 * returns null until then, and later copies remove only their component. ChangeLanguage picks the
 * font entry by enum name. It then loads XML from Resources/Localization, first the base file and
 * then the "_ui" file into the same table, and falls back to English when a file is missing.
 * GetText returns "!!!" for unknown keys, which the label scripts compare against.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Localization Manager (Singleton)
/// </summary>
public class LocalizationManager : MonoBehaviour {
    public const string KeyNotFoundString = "!!!";

    private static LocalizationManager instance = null;

    public static LocalizationManager GetInstance()
    {
        return instance;
    }

	[System.Serializable]
	public class FontData
	{
		public LangsWithOtherFont name;
		public Font font;
		public Material fontMaterial;
	}
	public FontData[] font;

	private Dictionary<string, string> m_localization;
	private string currentLanguage;
	/// <summary>
	/// -1 means no FontData entry matches the language, and then GetFont and GetFontMaterial return
	/// null.
	/// </summary>
	private int currentFont = -1;

	public string GenerateAllWords()
	{
		// Joins every loaded value in dictionary order, with no separator.
		string output = string.Empty;
	    foreach (KeyValuePair<string, string> kp in m_localization)
		{
			output += kp.Value;
		}
		return output;
	}

	public enum LangsWithOtherFont
	{
        english = 0,
        spanish = 1,
        french = 2,
        german = 3,
        italian = 4,
        korean = 5,
        chinese = 6,
        japanese = 7,
        russian = 8,
        portuguese = 9,
    }
    
    // Change Language
    public void ChangeLanguage(string newLanguage)
    {
        currentLanguage = newLanguage;
		// currentLanguage keeps the caller's casing for logging, while the font and file lookups
		// use lowercase.
		SetLanguageFont(newLanguage.ToLowerInvariant()); // set stylized font
		LoadLanguage(newLanguage.ToLowerInvariant()); // load localization
    }
    
    // GetText - Translates a key in the currently selected language
    public string GetText(string key)
    {
		string value = null;
		if (m_localization.TryGetValue(key, out value))
		{
			return value;
		}
		
		Debug.Log("Localized key not found: " + key + " for language " + currentLanguage);
		return KeyNotFoundString;
    }

	public Font GetFont()
	{
		if (currentFont == -1)
		{
			return null;
		}
		return font[currentFont].font;
	}

	public Material GetFontMaterial()
	{
		if (currentFont == -1)
		{
			return null;
		}
		return font[currentFont].fontMaterial;
	}

	public string GetCurrentLanguage()
	{
		return currentLanguage;
	}

	private void Awake()
	{
		if (instance == null)
		{
			DontDestroyOnLoad(gameObject);
			instance = this;
			m_localization = new Dictionary<string, string>();
			// A system language such as "English" becomes "english", which matches both the
			// LangsWithOtherFont names and the file names.
			ChangeLanguage(Application.systemLanguage.ToString().ToLowerInvariant());
		}
		else
		{
			// Only this component is destroyed; its GameObject stays.
			Destroy(this); // don't allow more than one instance
		}
	}

	// set current font to use stylized letters
	private void SetLanguageFont(string newLanguage)
	{
		currentFont = -1;
		for (int i=0; i < font.Length; i++)
		{
			// Compared with the entry's enum name, so a FontData named korean matches "korean";
			// the first match wins.
			if (newLanguage.Equals(font[i].name.ToString().ToLowerInvariant()))
			{
				currentFont = i;
				break;
			}
		}
	}
    
    // LoadLanguage - Load an XML file with the localized text for groups
    // Should be run once at the start
    private void LoadLanguage(string newLanguage)
    {
		const string suffUi = "_ui";
		// Contains, not EndsWith, so a name with "_ui" anywhere in it is treated as the UI pass.
		bool isUiLocalization = newLanguage.Contains(suffUi);
		if (!isUiLocalization)
		{
			// Only the base pass clears the table, so the UI pass adds to it.
			m_localization.Clear();
		}
        TextAsset textAsset = (TextAsset)Resources.Load("Localization/" + newLanguage.ToLowerInvariant(), typeof(TextAsset));
		if (textAsset == null)
		{
			// If "russian" is missing, "english" is loaded instead; in the UI pass "english_ui" is
			// loaded.
			textAsset = (TextAsset)Resources.Load("Localization/english" + (isUiLocalization ? suffUi : string.Empty), typeof(TextAsset));
		}
        if (textAsset == null)
        {
            // Returning here in the base pass also skips the UI pass.
            return;
        }

        TinyXmlReader reader = new TinyXmlReader(textAsset.text);
        if (reader == null)
        {
            return;
        }
    
        if (reader.Read())
        {
            if (reader.tagName == "Localization")
            {
                // Reads tags until the closing Localization tag or the end of the text. Each
                // opening tag's name becomes a key, and its trimmed text up to the next '<'
                // becomes the value.
                while (reader.Read("Localization"))
                {
                    // Add key value pair to dictionary
                    if (reader.isOpeningTag && !m_localization.ContainsKey(reader.tagName))
                    {
                        m_localization.Add(reader.tagName, reader.content);
                    }
                }
            }
	    }

		if (!isUiLocalization)
		{
			// Recurses once: the "_ui" name makes the next call skip both the clear and this step.
			LoadLanguage(newLanguage + suffUi);
		}
        
    }
}
