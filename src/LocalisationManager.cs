using UnityEngine;

/// <summary>
/// The game's text in the player's language. The language is the one chosen in the language popup
/// (PlayerPrefs "GameLanguage"), English until one is chosen; the text comes from the static
/// configuration's localisation table. It answers before Init has run.
/// </summary>
public class LocalisationManager : SingletonMonoBehaviour<LocalisationManager>
{
	private const string kLanguageKey = "GameLanguage";
	private const string kDefaultLanguage = "en";
	private const string kPluralSuffix = "s";

	private string m_CurrentLanguage;

	/// <summary>
	/// A language code of the language popup, such as "en", "us" or "pt_br".
	/// </summary>
	public string CurrentLanguage
	{
		get
		{
			if (m_CurrentLanguage == null)
			{
				Init();
			}
			return m_CurrentLanguage;
		}
	}

	/// <summary>
	/// Reads the chosen language.
	/// </summary>
	public void Init()
	{
		m_CurrentLanguage = PlayerPrefs.GetString(kLanguageKey, kDefaultLanguage);
	}

	public string GetLocalisation(string pKey)
	{
		return SingletonMonoBehaviour<HTR2StaticConfig>.Instance.GetLocalisation(pKey);
	}

	public string GetLocalisation(LocalisationEnum pKey)
	{
		return GetLocalisation(pKey.ToString());
	}

	/// <summary>
	/// The text of pId for one, and of pId + "s" for any other count.
	/// </summary>
	public string GetLocalisationPlural(string pId, int pCount)
	{
		return GetLocalisation(pCount == 1 ? pId : pId + kPluralSuffix);
	}

	/// <summary>
	/// The two-letter language code of the current language: "pt_br" gives "pt", and "us" (American
	/// English) gives "en".
	/// </summary>
	public string GetLocalisationAs2CharCode()
	{
		string lCode = CurrentLanguage.Split('_')[0];
		return lCode == "us" ? kDefaultLanguage : lCode;
	}

	/// <summary>
	/// Readies the font's characters for the current language's text at the size; fonts are not drawn
	/// here, so there is nothing to ready.
	/// </summary>
	public void PrepareDynamicFont(Font pFont, int pSize)
	{
	}
}
