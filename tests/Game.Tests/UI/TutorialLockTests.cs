using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial's feature locks: a locked button waits for its goals, then announces itself once;
/// the next lock in the order then counts the goals earned from that moment.
/// </summary>
public class TutorialLockTests
{
	[Fact]
	public void LockedButtonOpensOnItsGoalAnnouncesItOnceAndTheNextLockCountsFromThere()
	{
		GameControllerTests.Boot();
		FTUX.Level = FTUX.Stage.Done;
		TutorialLockPopup lPopup = UISingletonScreen<TutorialLockPopup>.Instance;
		int lOpened = 0;
		UIButton lButton = SceneObjects.Add<UIButton>("ShopButton", UI.Instance.GetPanel("InnerMainMenu").transform);
		lButton.onClick.Add(new EventDelegate(() => lOpened++));
		TutorialButtonLock lLock = FrontEndScreens.Lock(lButton, TutorialController.eTutorialLock.ScreenStore);
		UIWidget lWidget = (UIWidget)SceneBuilder.Get(lLock, "m_ItemWidget");
		EngineLoop.Step();

		Assert.Equal(0.25f, lWidget.alpha);
		Assert.Equal("+1", ((UILabel)SceneBuilder.Get(lLock, "m_LockLabel")).text);
		UIScene.Click(lButton);
		EngineLoop.Step();
		Assert.Equal(0, lOpened);
		Assert.True(lPopup.IsScreenActive);
		lPopup.HideMenu();

		// A run's goal, then the menu with the button shows again.
		GameStats.Increment(GameStats.eGameStat.TotalGoals, 1);
		lButton.gameObject.SetActive(false);
		lButton.gameObject.SetActive(true);
		EngineLoop.Step();

		Assert.Equal(1.0f, lWidget.alpha);
		Assert.True(lPopup.IsScreenActive);
		Assert.True(((GameObject)SceneBuilder.Get(lPopup, "m_UnlockedContainer")).activeSelf);
		lPopup.HideMenu();
		EngineLoop.Step();
		Assert.False(lPopup.IsScreenActive);
		UIScene.Click(lButton);
		Assert.Equal(1, lOpened);
		Assert.True(TutorialController.IsLockActive(TutorialController.eTutorialLock.VideoSaveMe));

		GameStats.Increment(GameStats.eGameStat.TotalGoals, 1);

		Assert.False(TutorialController.IsLockActive(TutorialController.eTutorialLock.VideoSaveMe));
		Assert.True(TutorialController.IsLockActive(TutorialController.eTutorialLock.ScreenOutfits));
		Assert.Empty(RunScene.Exceptions());
	}
}
