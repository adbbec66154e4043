using UnityEngine;
using Xunit;

public class LevelUpPopupTests
{
	[Fact]
	public void ALevelUpShowsTheNewLevelsFreeRewardsInItsSlotsAndGrantsThemAndItsCollectClosesIt()
	{
		GameControllerTests.Boot();
		User.Instance.SetSetting("Currency_Coins", 0);
		User.Instance.SetSetting("Currency_Gems", 0);
		// Starts one trophy short of the level 5 threshold, so earning 1 trophy crosses it, and
		// EarnTrophies reports the level up by returning true.
		User.Instance.SetSetting("Currency_Trophies", HTR2GlobalConfig.Instance.CalculateTrophiesForLevel(5) - 1);

		Assert.True(User.Instance.EarnTrophies(1));
		UISingletonScreen<LevelUpPopup>.Instance.ShowMenu();

		Transform lSlots = UI.Instance.GetPanel("InnerLevelUp").transform.parent.Find("m_RewardGrid");
		// The new level has two free rewards, so only the first two of the three slots are shown.
		Assert.Equal(new[] { true, true, false }, new[] { lSlots.GetChild(0).gameObject.activeSelf, lSlots.GetChild(1).gameObject.activeSelf, lSlots.GetChild(2).gameObject.activeSelf });
		// Coins and gems began at zero, so these values are exactly what the level up granted.
		Assert.Equal("500", UI.Instance.CurrencyValue("Currency_Coins"));
		Assert.Equal("5", UI.Instance.CurrencyValue("Currency_Gems"));
		Assert.True(UISingletonScreen<LevelUpPopup>.Instance.IsScreenActive);
		DailyShootoutTests.Click(UISingletonScreen<LevelUpPopup>.Instance, "Collect");
		Assert.False(UISingletonScreen<LevelUpPopup>.Instance.IsScreenActive);
		Assert.Empty(RunScene.Exceptions());
	}
}
