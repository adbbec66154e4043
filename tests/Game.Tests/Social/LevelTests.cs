using UnityEngine;
using Xunit;

/// <summary>
/// The player's levels (of the bundled configuration: 10, 25, 50 trophies, ...): the menu's level
/// bar and the level-up popup.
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
		SocialWorld.Start();
		User.Instance.SetSetting("Currency_Trophies", 15);
		LevelBar lBar = SocialWorld.Add<LevelBar>("LevelBar", b => SocialWorld.Set(b, "m_Bar", SocialWorld.Add<UISprite>("Bar", s => s.width = 300)));
		UISprite lSprite = (UISprite)SocialWorld.Get(lBar, "m_Bar");
		UILabel lLevel = (UILabel)SocialWorld.Get(lBar, "m_LevelLabel");
		Assert.Equal(100, lSprite.width);
		Assert.StartsWith(Level(2), lLevel.text);

		User.Instance.EarnTrophies(5);
		EngineLoop.StepSeconds(1.5f);
		Assert.Equal(200, lSprite.width);
		Assert.Equal("+5", ((UILabel)SocialWorld.Get(lBar, "m_EarningLabel")).text);

		User.Instance.EarnTrophies(10);
		EngineLoop.StepSeconds(3.0f);

		SocialWorld.NoErrors();
		Assert.Equal(60, lSprite.width);
		Assert.StartsWith(Level(3), lLevel.text);
	}

	[Fact]
	public void LevelUpPopupGrantsTheFreeRewardsOfTheNewLevelAsItOpens()
	{
		SocialWorld.Boot();
		User.Instance.SetSetting("Currency_Coins", 0);
		User.Instance.SetSetting("Currency_Gems", 0);
		User.Instance.SetSetting("Currency_Trophies", 79);
		LevelUpPopup lPopup = UISingletonScreen<LevelUpPopup>.Instance;
		User.Instance.EarnTrophies(1);

		lPopup.ShowMenu();

		SocialWorld.NoExceptions();
		Assert.Equal(500, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal(5, SocialWorld.Balance("Currency_Gems"));
		EventInfoReward[] lPrizes = (EventInfoReward[])SocialWorld.Get(lPopup, "m_Items");
		Assert.Equal(new[] { true, true, false }, System.Array.ConvertAll(lPrizes, r => r.gameObject.activeSelf));
	}
}
