using UnityEngine;
using Xunit;

/// <summary>
/// The player's levels (of the bundled configuration: 10, 25, 50 trophies, ...): the level bar of
/// the goals menu that the main menu's Goals button opens.
/// </summary>
public class LevelTests
{
	private static string Level(int pLevel)
	{
		return string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.LvlNumber), pLevel);
	}

	[Fact]
	public void BarFillsWithTheTrophiesEarnedAndStartsAgainOnTheNextLevel()
	{
		GameControllerTests.Boot();
		User.Instance.SetSetting("Currency_Trophies", 15);
		UIScene.Click(UI.Instance.GetButton("GoalsButton"));
		EngineLoop.Step(2);
		LevelBar lBar = UISingletonScreen<GoalsMenu>.Instance.GetComponentInChildren<LevelBar>();
		UISprite lSprite = (UISprite)SocialWorld.Get(lBar, "m_Bar");
		UILabel lLevel = (UILabel)SocialWorld.Get(lBar, "m_LevelLabel");
		Assert.Equal(33, lSprite.width);
		Assert.StartsWith(Level(2), lLevel.text);

		User.Instance.EarnTrophies(5);
		EngineLoop.StepSeconds(1.5f);
		Assert.Equal(66, lSprite.width);
		Assert.Equal("+5", ((UILabel)SocialWorld.Get(lBar, "m_EarningLabel")).text);

		User.Instance.EarnTrophies(10);
		EngineLoop.StepSeconds(3.0f);

		Assert.Equal(20, lSprite.width);
		Assert.StartsWith(Level(3), lLevel.text);
		Assert.Empty(RunScene.Exceptions());
	}
}
