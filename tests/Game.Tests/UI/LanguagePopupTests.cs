using UnityEngine;
using Xunit;

public class LanguagePopupTests
{
	static LanguagePopup AddPopup()
	{
		return UIScene.Screen<LanguagePopup>("Language", pPopup =>
		{
			pPopup.m_table = UIScene.ScrollTable(pPopup.transform.Find("Language"));
			SceneBuilder.Add<FFGrid>(pPopup.m_table.gameObject);
			pPopup.m_languageRowPrefab = EngineLoop.CreatePrefab("Language Row");
			pPopup.m_languageRowPrefab.AddComponent<UILabel>();
			pPopup.m_languageRowPrefab.AddComponent<UIButton>();
		}, false);
	}

	[Fact]
	public void SettingsOpensThePopupWhoseRowStoresTheChosenLanguage()
	{
		UIScene.Build();
		SettingsScreen lSettings = UIScene.Screen<SettingsScreen>("Settings");
		LanguagePopup lPopup = AddPopup();
		EngineLoop.Step();

		lSettings.SettingsLanguageCallback();
		EngineLoop.Step();

		Assert.Same(lPopup, UIScreenBase.TopScreen);
		Assert.Equal(18, lPopup.m_table.transform.childCount);
		Transform lFrench = lPopup.m_table.transform.GetChild(lPopup.m_table.transform.childCount - 1 - 2);
		Assert.Equal("Language fr", lFrench.GetComponentInChildren<UILabel>().text);

		UIScene.Click(lFrench.GetComponentInChildren<UIButton>());

		Assert.Equal("fr", PlayerPrefs.GetString("GameLanguage"));
		Assert.False(lPopup.IsScreenActive);
		Assert.Same(UISingletonScreen<Message>.Instance, UIScreenBase.TopScreen);
		Assert.Equal("Language Reset", SingletonMonoBehaviour<UI>.Instance.GetLabel("ManagedLabel MessageMessage").text);
		Assert.Equal("en", SingletonMonoBehaviour<LocalisationManager>.Instance.CurrentLanguage);

		SingletonMonoBehaviour<LocalisationManager>.Instance.Init();

		Assert.Equal("fr", SingletonMonoBehaviour<LocalisationManager>.Instance.CurrentLanguage);
		Assert.Empty(EngineLoop.Errors);
	}
}
