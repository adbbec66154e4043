/*
 * Checks the localisation singleton in a freshly built UI scene. It covers lookups by enum and by
 * string key, the fallback text for an unknown key, and the singular or plural form picked by
 * count. It also covers how the language stored in PlayerPrefs under "GameLanguage" maps to a
 * two-letter code.
 */
using UnityEngine;
using Xunit;

public class LocalisationManagerTests
{
	[Fact]
	public void TextComesFromTheServerTableBeforeInitAndMissingKeysShowAsMissing()
	{
		UIScene.Build();
		LocalisationManager lLocalisation = SingletonMonoBehaviour<LocalisationManager>.Instance;

		Assert.Equal("Hi Score", lLocalisation.GetLocalisation(LocalisationEnum.HiScore));
		Assert.Equal("en", lLocalisation.CurrentLanguage);
		Assert.Equal("MISSING_TEXT_NoSuchKey", lLocalisation.GetLocalisation("NoSuchKey"));
		// A count of 1 takes the singular entry and 3 the plural one, so the count alone picks the
		// form.
		Assert.Equal("Mystery Box Token", lLocalisation.GetLocalisationPlural("MysteryBox_Token", 1));
		Assert.Equal("Mystery Box Tokens", lLocalisation.GetLocalisationPlural("MysteryBox_Token", 3));
	}

	[Fact]
	public void TheChosenLanguageGivesItsTwoLetterCode()
	{
		UIScene.Build();
		LocalisationManager lLocalisation = SingletonMonoBehaviour<LocalisationManager>.Instance;

		PlayerPrefs.SetString("GameLanguage", "pt_br");
		// Init is called after each preference change so that the new stored value is read.
		lLocalisation.Init();

		Assert.Equal("pt", lLocalisation.GetLocalisationAs2CharCode());
		Assert.Equal("Hi Score", lLocalisation.GetLocalisation(LocalisationEnum.HiScore));

		PlayerPrefs.SetString("GameLanguage", "us");
		lLocalisation.Init();

		Assert.Equal("en", lLocalisation.GetLocalisationAs2CharCode());
	}
}
