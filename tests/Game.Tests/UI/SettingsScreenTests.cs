using UnityEngine;
using Xunit;

public class SettingsScreenTests
{
	/// <summary>
	/// The settings row prefab: a SettingsPanel with its label, icon and background, its toggle
	/// (button and slider) and its plain button (label, tick and background).
	/// </summary>
	static GameObject RowPrefab()
	{
		GameObject lRow = EngineLoop.CreatePrefab("Setting Row");
		SettingsPanel lPanel = lRow.AddComponent<SettingsPanel>();
		lPanel.mainName = Part<UILabel>(lRow, "Name");
		lPanel.mainIcon = Part<UISprite>(lRow, "Icon");
		lPanel.mainBackground = Part<UISprite>(lRow, "Background");
		lPanel.toggleContainer = Part<Transform>(lRow, "Toggle").gameObject;
		lPanel.toggleButton = Part<UIButton>(lPanel.toggleContainer, "Toggle Button");
		lPanel.toggleSlider = Part<FFBase.TweenSlider>(lPanel.toggleContainer, "Toggle Slider");
		lPanel.buttonMain = Part<UIButton>(lRow, "Button");
		lPanel.buttonAlpha = Part<UIWidget>(lPanel.buttonMain.gameObject, "Button Alpha");
		lPanel.buttonTick = Part<Transform>(lPanel.buttonMain.gameObject, "Tick").gameObject;
		lPanel.buttonBackground = Part<UISprite>(lPanel.buttonMain.gameObject, "Button Background");
		lPanel.buttonLabel = Part<UILabel>(lPanel.buttonMain.gameObject, "Button Label");
		return lRow;
	}

	static T Part<T>(GameObject pParent, string pName) where T : Component
	{
		GameObject lPart = EngineLoop.CreatePrefab(pName);
		lPart.transform.SetParent(pParent.transform, false);
		return lPart.GetComponent<T>() != null ? lPart.GetComponent<T>() : lPart.AddComponent<T>();
	}

	static SettingsScreen.SettingInfo Setting(string pName, string pEnabled, string pDisabled, EventDelegate pOnClick, PropertyReference pValue, bool pInPause)
	{
		return new SettingsScreen.SettingInfo { settingName = pName, buttonNameEnabled = pEnabled, buttonNameDisabled = pDisabled, onClick = pOnClick, currentValue = pValue, iconName = "Icon_" + pName, availableInPause = pInPause };
	}

	[Fact]
	public void SettingsScreenListsARowPerSettingAndTheSoundToggleTurnsSoundOff()
	{
		UIScene.Build();
		AudioController lAudio = SingletonMonoBehaviour<AudioController>.Instance;
		SettingsScreen lSettings = UIScene.Screen<SettingsScreen>("Settings", pScreen =>
		{
			pScreen.m_table = UIScene.ScrollTable(pScreen.transform.Find("Settings"));
			pScreen.m_table.columns = 1;
			pScreen.m_settingPrefab = RowPrefab();
			pScreen.AllSettings = new[]
			{
				Setting("Sound", "Yes", "No", new EventDelegate(pScreen, "SettingsSoundCallback"), new PropertyReference(lAudio, "sfxEnabled"), true),
				Setting("Music", "Yes", "No", new EventDelegate(pScreen, "SettingsMusicCallback"), new PropertyReference(lAudio, "musicEnabled"), true),
				Setting("Credits", "Credits", "Credits", new EventDelegate(pScreen, "SettingsCreditsCallback"), new PropertyReference(), false),
			};
		});
		EngineLoop.Step();

		lSettings.ShowMenu();
		EngineLoop.Step(2);

		Transform lRows = lSettings.m_table.transform;
		Assert.Equal(3, lRows.childCount);
		SettingsPanel lSound = lRows.GetChild(0).GetComponent<SettingsPanel>();
		Assert.Equal("Sound", lSound.mainName.text);
		Assert.Equal("Yes", lSound.buttonLabel.text);
		Assert.True(lSound.toggleContainer.activeSelf);
		Assert.Equal(1f, lSound.toggleSlider.value);
		Assert.Equal("Music", lRows.GetChild(1).GetComponent<SettingsPanel>().mainName.text);
		Assert.True(lRows.GetChild(1).localPosition.y < lRows.GetChild(0).localPosition.y);
		Assert.True(lRows.GetChild(2).GetComponent<SettingsPanel>().buttonMain.gameObject.activeSelf);
		Assert.False(lRows.GetChild(2).gameObject.activeSelf);

		UIScene.Click(lSound.toggleButton);
		EngineLoop.Step();

		Assert.False(lAudio.sfxEnabled);
		bool lStored;
		Assert.True(SingletonMonoBehaviour<User>.Instance.GetSetting("Sound", out lStored));
		Assert.False(lStored);
		Assert.True(lAudio.musicEnabled);
		Assert.Equal("No", lSound.buttonLabel.text);
		Assert.Empty(EngineLoop.Errors);
	}
}
