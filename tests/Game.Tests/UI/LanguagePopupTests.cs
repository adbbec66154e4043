/*
 * Opens the settings screen, clicks its seventh row (index 6), and expects the language popup on
 * top with 18 rows. Clicking the French row stores "fr" in the GameLanguage preference, closes the
 * popup and shows the reset message. The current language stays "en" until Init runs again and
 * reads the stored preference.
 */
using UnityEngine;
using Xunit;

public class LanguagePopupTests
{
	[Fact]
	public void TheLanguageRowOpensThePopupWhoseRowStoresTheChosenLanguage()
	{
		Transform lRows = SettingsScreenTests.OpenSettings();

		SettingsScreenTests.ClickRow(lRows, 6);
		EngineLoop.Step();

		LanguagePopup lPopup = UISingletonScreen<LanguagePopup>.Instance;
		Assert.Same(lPopup, UIScreenBase.TopScreen);
		Assert.Equal(18, lPopup.m_table.transform.childCount);
		// With 18 rows the index is 18 - 1 - 2 = 15, the third row from the end.
		Transform lFrench = lPopup.m_table.transform.GetChild(lPopup.m_table.transform.childCount - 1 - 2);
		Assert.Equal(LocalisationManager.Instance.GetLocalisation("Language_fr"), lFrench.GetComponentInChildren<UILabel>().text);

		UIScene.Click(lFrench.GetComponentInChildren<UIButton>());

		Assert.Equal("fr", PlayerPrefs.GetString("GameLanguage"));
		Assert.False(lPopup.IsScreenActive);
		Assert.Same(UISingletonScreen<Message>.Instance, UIScreenBase.TopScreen);
		Assert.Equal(LocalisationManager.Instance.GetLocalisation("Language_Reset"), UI.Instance.GetLabel("ManagedLabel MessageMessage").text);
		Assert.Equal("en", LocalisationManager.Instance.CurrentLanguage);
		UIScene.Answer("Tick");
		Assert.False(UISingletonScreen<Message>.Instance.IsScreenActive);

		LocalisationManager.Instance.Init();

		Assert.Equal("fr", LocalisationManager.Instance.CurrentLanguage);
		Assert.Empty(RunScene.Exceptions());
	}
}
