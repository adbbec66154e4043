using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The country flag the player wears, picked from the flags bundle.
/// </summary>
public class FlagTests
{
	[Fact]
	public void FlagsAreListedByCountryNameAndThePickedOneIsSaved()
	{
		SocialWorld.Boot();
		FlagSelection lScreen = UISingletonScreen<FlagSelection>.Instance;

		UISingletonScreen<SettingsScreen>.Instance.ChangeCountryCallback();
		EngineLoop.Step(3);
		UILabel[] lNames = lScreen.m_table.GetComponentsInChildren<UILabel>();
		string[] lTexts = System.Array.ConvertAll(lNames, l => l.text);
		Assert.Equal(lTexts.OrderBy(t => t), lTexts);
		UIScene.Click(lNames[1].transform.parent.GetComponentInChildren<UIButton>());

		SocialWorld.NoExceptions();
		string lFlag;
		Assert.True(User.Instance.GetSetting("Flag", out lFlag));
		Assert.Equal(LocalisationManager.Instance.GetLocalisation("country_" + lFlag), lTexts[1]);
		Assert.Equal(lFlag, lScreen.m_CurrentFlagTexture.name);
		Assert.False(lScreen.IsScreenActive);
	}
}
