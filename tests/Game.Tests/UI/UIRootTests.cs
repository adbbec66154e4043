/*
 * Covers the UI root's run counters and flows. Each test boots a scene, calls the root's callbacks
 * or clicks its buttons, and steps the engine loop until the expected state. Counter tests check
 * coin pickups under the double-coins purchase, coin removal stopping at zero, and score added
 * through the stored multiplier. Flow tests cover leaving a run, pausing with the resume
 * countdown, run recording and logins. They also cover the video button, the version check against
 * a server document, the friends board, and when the opening interstitial may show.
 */
using System;
using System.Collections.Generic;
using BrivaRo.Adverts;
using CodeStage.AntiCheat.ObscuredTypes;
using FuzzNetClient;
using FuzzNetClient.FuzzServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The UI root's own jobs: the run's counters, leaving a run for the menu, the end-of-run screens,
/// the in-run pause, signing in (Facebook, Play Games), the menu's video, the friends' board, the
/// version check, and the menu screens' opening advert.
/// </summary>
public class UIRootTests
{
	[Fact]
	public void CoinsDoubleWithThePurchaseButMissionsCountThePickupAndScoreTakesTheMultiplier()
	{
		RunScene lScene = RunScene.Create(s => RunScene.StoreMissionGroups("Coins", "Roll", "Lanes"));
		User.Instance.SetSetting("ScoreMultiplier", 3);
		lScene.StartRun();
		UI lUI = lScene.Ui;
		// With the double-coins flag set, 5 picked-up coins bank as 10. The first mission group
		// (Coins), read from the private m_MissionGroups, still counts 5.
		lUI.m_DoubleCoinIAP = true;

		lUI.AddCoins(5);

		Assert.Equal(10, (int)lUI.m_Coins);
		Assert.Equal(5f, ((MissionGroup[])SceneBuilder.Get(lScene.Missions, "m_MissionGroups"))[0].TopMission.CurrentCounter);

		// Removing 25 from 10 stops at 0 rather than going negative.
		lUI.RemoveCoins(25);

		Assert.Equal(0, (int)lUI.m_Coins);

		int lScore = lUI.m_Score;
		// The stored multiplier is 3, so adding 50 raises the score by 150.
		lUI.AddScoreMultiplier(50);

		Assert.Equal(lScore + 150, (int)lUI.m_Score);
	}

	[Fact]
	public void ExitingFromThePauseMenuFadesBackToTheMainMenuWithTimeRunning()
	{
		GameController lGame = GameControllerTests.Boot();
		GameControllerTests.Play(lGame);
		EngineLoop.StepSeconds(1f);
		PauseMenu.Instance.Show();

		// The exit confirmation is called directly, then the test waits up to 5 seconds for the
		// controller to reach the main menu state.
		UI.Instance.PauseMenuExitYesCallback();
		BootTests.StepUntil(() => lGame.state == GameController.State.MainMenu, 5f);

		Assert.Equal(GameController.State.MainMenu, lGame.state);
		Assert.True(UISingletonScreen<MainMenuScreen>.Instance.IsScreenActive);
		Assert.False(PauseMenu.Instance.IsActive());
		// The checks come a further second later, so a delayed time-scale change would show. The
		// resume countdown panel must stay hidden and the score must be reset to 0.
		EngineLoop.StepSeconds(1f);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(UI.Instance.GetPanel("Resume").gameObject.activeSelf);
		Assert.Equal(0, (int)UI.Instance.m_Score);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TodaysCompletedWordPutsTheDailyChallengeScreenOnTopOfTheEndFlowUntilItsRewardIsGiven()
	{
		// A fresh temporary prefs folder keeps stored daily progress from other tests out of this
		// one.
		string lPrefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "UIRootTests-" + Guid.NewGuid().ToString("N"));
		System.IO.Directory.CreateDirectory(lPrefs);
		EngineLoop.Reset(lPrefs);
		// The stored pickup day is seeded as today before boot, then the test waits for the
		// manager to report today complete.
		ObscuredPrefs.SetInt("LetterPickupDay", DateTime.Now.DayOfYear);
		ObscuredPrefs.SetInt("LetterPickupProgress", 99);
		ObscuredPrefs.Save();
		GameControllerTests.Boot(lPrefs);
		BootTests.StepUntil(() => LetterPickupManager.Instance.TodayComplete, 5f);

		UI.Instance.SetupEndGameFlow();

		Assert.IsType<DailyChallengeEndScreen>(UIScreenBase.TopScreen);

		// Once the daily prize is marked as given, rebuilding the end flow leaves the daily screen
		// off the top and inactive.
		User.Instance.SetSetting("HasAwardedDailyPrize", true);
		UI.Instance.SetupEndGameFlow();

		Assert.IsNotType<DailyChallengeEndScreen>(UIScreenBase.TopScreen);
		Assert.False(UISingletonScreen<DailyChallengeEndScreen>.Instance.IsScreenActive);
	}

	[Fact]
	public void TheHudsPauseButtonFreezesTheRunAndResumeCountsDownBackToNormalSpeed()
	{
		GameController lGame = GameControllerTests.Boot();
		GameControllerTests.Play(lGame);
		EngineLoop.StepSeconds(1f);
		List<bool> lCalls = new List<bool>();
		// Each pause event's bool is recorded, which is expected to be true on pausing and false
		// once the countdown ends.
		UI.Instance.PauseCallback += lCalls.Add;

		UIScene.Click(UI.Instance.GetButton("PauseButton"));
		// Distance is sampled after the click; it must not grow during the frozen second.
		float lDistance = UI.Instance.m_Distance;
		EngineLoop.StepSeconds(1f);

		Assert.True(PauseMenu.Instance.IsActive());
		Assert.True(UI.Instance.GetPanel("PauseMenuPanel").gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(lDistance, UI.Instance.m_Distance);

		UIScene.Click(UI.Instance.GetButton("ResumeButton"));
		EngineLoop.StepSeconds(1f);

		Assert.True(UI.Instance.GetPanel("Resume").gameObject.activeSelf);
		// Part-way through the countdown, time runs at a partial rate between frozen and normal.
		Assert.InRange(Time.timeScale, 0.01f, 0.99f);

		// The test waits up to 10 seconds for the countdown panel to close.
		BootTests.StepUntil(() => !UI.Instance.GetPanel("Resume").gameObject.activeSelf, 10f);

		Assert.Equal(new[] { true, false }, lCalls);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(GameController.State.Endless, lGame.state);
		Assert.True(UI.Instance.m_Distance > lDistance);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void ARunIsRecordedThroughEveryplayFromTheIntrosEndUntilTheRunIsLeft()
	{
		GameController lGame = GameControllerTests.Boot();
		GameControllerTests.Play(lGame);
		// Recording is waited for rather than checked at once, since it begins after the run's
		// intro.
		BootTests.StepUntil(() => Everyplay.IsRecording, 5f);

		Assert.True(Everyplay.IsRecording);
		Assert.True(HugoVideoRecorder.Instance.IsRecording);

		UI.Instance.PauseMenuExitYesCallback();
		BootTests.StepUntil(() => lGame.state == GameController.State.MainMenu, 5f);

		Assert.False(Everyplay.IsRecording);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void LoggingInFromAMenuRewardsTheFirstConnectionAndRunsTheCallersHandlerOnlyForItsOwnLogin()
	{
		GameControllerTests.Boot();
		BootTests.StepUntil(() => ConnectivityMonitor.Primary.CurrentlyOnline);
		int lCompleted = 0;

		// On the first login the reward screen opens, the server's player record gets the local
		// Facebook id, and the caller's handler runs once.
		UI.Instance.MainMenuFacebookCallback(c => lCompleted++);
		EngineLoop.Step(3);

		Assert.True(UISingletonScreen<FacebookReward>.Instance.IsScreenActive);
		Assert.Equal(Facebook.Unity.FB.k_LocalUserId, Server.Current.GetPlayer(AnonymousIdentifierManager.AnonymousIdentifier).FacebookId);
		Assert.Equal(1, lCompleted);

		// A second login with no handler shows the logged-in message. The earlier handler is not
		// called again, so a handler is not kept between logins.
		UI.Instance.MainMenuFacebookCallback();
		EngineLoop.Step(3);

		Assert.Equal(1, lCompleted);
		Assert.True(UISingletonScreen<Message>.Instance.IsScreenActive);
		Assert.Equal(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.LoggedIn), UI.Instance.GetLabel("ManagedLabel MessageMessage").text);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TheMenusVideoButtonShowsOnceUnlockedAndAVideoWatchedToTheEndRefreshesTheCurrencyBar()
	{
		GameControllerTests.Boot();
		EngineLoop.StepSeconds(12f);
		User.Instance.SetSetting("Currency_Coins", 42);
		UIButton lVideo = UI.Instance.GetButton("VideoButton");
		Assert.False(lVideo.gameObject.activeSelf);

		// Unlocked, then the menu with the button shows again.
		TutorialController.ForceUnlock(TutorialController.eTutorialLock.VideoMainMenu);
		// The menu is hidden and shown again so that it re-reads the unlock; the button was hidden
		// before.
		UISingletonScreen<MainMenuScreen>.Instance.HideMenu();
		UISingletonScreen<MainMenuScreen>.Instance.ShowMenu();
		Assert.True(lVideo.gameObject.activeSelf);
		UIScene.Click(lVideo);
		EngineLoop.Step(3);

		// The bar shows the coin value set before the video, so it was refreshed; no takeover
		// advert is left active.
		Assert.Equal("42", UI.Instance.GetLabel("Label Coins").text);
		Assert.False(MiderelAdverts.Instance.isTakeoverAdActive);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void PlayGamesSignsInAtTheStartOnlyWhenTheSettingAsks()
	{
		UI lUI = UIScene.Build();
		UIScene.Screen<LoadingScreen>("Loading", null, false);
		EngineLoop.Step();

		// BeginGame leaves Play Games inactive without the "GameCenter" setting. After the setting
		// is stored, the same call activates the platform and authenticates the local user.
		lUI.BeginGame();

		Assert.False(GooglePlayGames.PlayGamesPlatform.Activated);

		User.Instance.SetSetting("GameCenter", true);
		lUI.BeginGame();

		Assert.True(GooglePlayGames.PlayGamesPlatform.Activated);
		Assert.True(Social.localUser.authenticated);
	}

	[Fact]
	public void TheVersionCheckFailsOnlyBelowTheVersionTheServerRequires()
	{
		GameControllerTests.Boot();
		// With the server's default document, the current build passes.
		Assert.True(UI.Instance.CheckVersion());

		// A requirement of 1.0.40 fails and 1.0.9 passes, so the last part compares as a number.
		// Compared as plain text, 9 would rank above 40.
		Require("1.0.40");
		Assert.False(UI.Instance.CheckVersion());

		Require("1.0.9");
		Assert.True(UI.Instance.CheckVersion());
	}

	/// <summary>The server's static document names pVersion as the lowest client it accepts, and the game fetches it.</summary>
	static void Require(string pVersion)
	{
		// The stored JSON document is edited in place, the config is asked to fetch it again, and
		// two frames pass for the answer.
		Dictionary<string, object> lDocument = (Dictionary<string, object>)MiniJSON.Json.Deserialize(Server.Current.StaticDocuments["StaticConfiguration"]);
		lDocument["$RequiredClientVersionAndroid"] = pVersion;
		Server.Current.StaticDocuments["StaticConfiguration"] = MiniJSON.Json.Serialize(lDocument);
		HTR2StaticConfig.Instance.UpdateStaticConfig();
		EngineLoop.Step(2);
	}

	[Fact]
	public void TheFriendsBoardReplacesTheMainMenuAndClearsTheOldRows()
	{
		GameControllerTests.Boot();
		// A stray row is added first so that the test can see the board clear old rows.
		SceneBuilder.Child(UI.Instance.m_FriendsGrid.transform, "Old Row");

		UI.Instance.FriendsPageCallback();
		EngineLoop.Step(2);

		Assert.False(UISingletonScreen<MainMenuScreen>.Instance.IsScreenActive);
		Assert.Equal(0, UI.Instance.m_FriendsGrid.transform.childCount);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void AMenuScreenShowsItsOpeningAdvertOnceAndNoneDuringARun()
	{
		GameController lGame = GameControllerTests.Boot();
		GoalsMenu lMenu = UISingletonScreen<GoalsMenu>.Instance;
		TutorialController.ForceUnlock(TutorialController.eTutorialLock.InterstitialMainMenu);
		EngineLoop.StepSeconds(11f);
		int lShown = 0;
		// Only presentations of the interstitial sector are counted.
		FuzzNetAdManager.OnPresentSector += s => lShown += s.Name == MiderelAdverts.Instance.GetSectorName(MiderelAdverts.AdSector.INTERSTITIAL) ? 1 : 0;

		// Showing the menu during a run presents no advert.
		GameControllerTests.Play(lGame);
		lMenu.ShowMenu();
		EngineLoop.Step(2);

		Assert.Equal(0, lShown);

		// After the run ends, two show cycles present the advert exactly once.
		PlayerController.Instance.Death();
		lMenu.HideMenu();
		lMenu.ShowMenu();
		EngineLoop.Step(2);
		lMenu.HideMenu();
		lMenu.ShowMenu();
		EngineLoop.Step(2);

		Assert.Equal(1, lShown);
	}
}
