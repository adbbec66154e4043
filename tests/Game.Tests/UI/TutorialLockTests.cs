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
		UIScene.Build();
		HTR2GlobalConfig.Instance.CheckPreCache();
		FTUX.Level = FTUX.Stage.Done;
		TutorialLockPopup lPopup = UIScene.Screen<TutorialLockPopup>("InnerTutorialLock", p =>
		{
			SceneBuilder.Set(p, "m_LockedClamped", SceneBuilder.Add<ScreenClampedPanel>("Locked", p.transform));
			SceneBuilder.Set(p, "m_UnlockedClamped", SceneBuilder.Add<ScreenClampedPanel>("Unlocked", p.transform));
		});
		UIScene.Screen<TeamTutorialScreen>("TeamTutorial");
		int lOpened = 0;
		UIButton lButton = SceneBuilder.Add<UIButton>("ShopButton", UIScene.Root);
		lButton.onClick.Add(new EventDelegate(() => lOpened++));
		UIWidget lWidget = SceneBuilder.Add<UIWidget>(lButton.gameObject);
		TutorialButtonLock lLock = SceneBuilder.Add<TutorialButtonLock>(lButton.gameObject, l =>
		{
			SceneBuilder.Set(l, "m_ItemWidget", lWidget);
			SceneBuilder.Set(l, "m_ItemButton", lButton);
			SceneBuilder.Set(l, "m_TutorialType", TutorialController.eTutorialLock.ScreenStore);
		});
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
		Assert.Empty(EngineLoop.Errors);
	}
}
