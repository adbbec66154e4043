using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial's feature locks on the main menu's buttons: a locked button shows the lock popup in
/// place of its screen until its goals are earned, then announces itself once and opens its
/// screen; the next lock in the order then counts the goals earned from that moment.
/// </summary>
public class TutorialLockTests
{
	[Fact]
	public void TheLockedShopButtonShowsTheLockPopupAndOpensTheShopOnceItsGoalIsEarned()
	{
		GameControllerTests.Boot();
		FTUX.Level = FTUX.Stage.Done;
		TutorialLockPopup lPopup = UISingletonScreen<TutorialLockPopup>.Instance;
		UIButton lButton = UISingletonScreen<MainMenuScreen>.Instance.transform.Find("InnerMainMenu/Shop").GetComponent<UIButton>();
		EngineLoop.Step();

		Assert.Equal(0.25f, lButton.transform.Find("Background").GetComponent<UISprite>().alpha);
		Assert.Equal("+1", lButton.transform.Find("Lock/Label").GetComponent<UILabel>().text);
		UIScene.Click(lButton);
		EngineLoop.Step(2);
		Assert.False(ShopPage.Instance.IsScreenActive);
		Assert.True(lPopup.IsScreenActive);
		lPopup.HideMenu();

		// A run's goal, then the menu with the button shows again.
		GameStats.Increment(GameStats.eGameStat.TotalGoals, 1);
		lButton.gameObject.SetActive(false);
		lButton.gameObject.SetActive(true);
		EngineLoop.Step();

		Assert.Equal(1.0f, lButton.transform.Find("Background").GetComponent<UISprite>().alpha);
		Assert.True(lPopup.IsScreenActive);
		Assert.True(((GameObject)SceneBuilder.Get(lPopup, "m_UnlockedContainer")).activeSelf);
		lPopup.HideMenu();
		EngineLoop.Step();
		Assert.False(lPopup.IsScreenActive);
		UIScene.Click(lButton);
		EngineLoop.Step(2);
		Assert.True(ShopPage.Instance.IsScreenActive);
		Assert.True(TutorialController.IsLockActive(TutorialController.eTutorialLock.VideoSaveMe));

		GameStats.Increment(GameStats.eGameStat.TotalGoals, 1);

		Assert.False(TutorialController.IsLockActive(TutorialController.eTutorialLock.VideoSaveMe));
		Assert.True(TutorialController.IsLockActive(TutorialController.eTutorialLock.ScreenOutfits));
		Assert.Empty(RunScene.Exceptions());
	}
}
