/*
 * Drives the booted game through a stepped engine loop and checks GameController only from the
 * outside. Boot passes an optional prefs folder to BootTests.Start and steps until the main menu.
 * Play then marks the tutorial done and steps from the menu into a run. Each test feeds key input,
 * application pause or focus messages or simulated seconds, and reads back state, events,
 * Time.timeScale and saved settings through Saved and LaneItems. Every check depends on frames
 * having run, so the order of steps and waits within a test matters.
 */
using System;
using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.FuzzServer;
using FuzzNetClient.HugoTrollRace2.StoreItems;
using FuzzNetClient.Store.Core;
using UnityEngine;
using Xunit;

/// <summary>
/// The game controller in the started game (the host's RaceTrack scene, booted to the main menu):
/// its states and their events, the back key, the app's pause and resume, the distances it keeps,
/// the tutorial flag, the starting tracks, and what it does once the server connects.
/// </summary>
public class GameControllerTests
{
	/// <summary>
	/// Internal so that other test classes can reuse it. StepUntil keeps stepping until the shared
	/// instance reports MainMenu, so callers always receive a controller already in the menu. A
	/// null pPrefs is passed to BootTests.Start unchanged.
	/// </summary>
	internal static GameController Boot(string pPrefs = null)
	{
		BootTests.Start(pPrefs);
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.MainMenu);
		return GameController.Instance;
	}

	/// <summary>From the main menu, a run past the tutorial: Play, then the intro until the run is under way.</summary>
	internal static void Play(GameController pGame)
	{
		// Set before the forced MainMenu so the rebuilt menu lays out tracks without the tutorial,
		// as the starting-tracks test shows.
		pGame.tutorialComplete = true;
		pGame.MainMenu(true);
		// The UI's play callback starts the intro, and the wait below ends once the state has
		// moved on to Endless.
		UI.Instance.PlayEndlessStartCallback(false);
		BootTests.StepUntil(() => pGame.state == GameController.State.Endless);
	}

	/// <summary>
	/// A press takes two frames, one with the key down and one with it up. The back-key test shows
	/// that the handler fires on the release frame.
	/// </summary>
	static void Press(KeyCode pKey)
	{
		Input.SetKey(pKey, true);
		EngineLoop.Step();
		Input.SetKey(pKey, false);
		EngineLoop.Step();
	}

	/// <summary>
	/// When the key is missing, the out value keeps whatever GetSetting writes, which UserTests
	/// shows to be 0 for a float.
	/// </summary>
	static float Saved(string pKey)
	{
		float lValue;
		User.Instance.GetSetting(pKey, out lValue);
		return lValue;
	}

	[Fact]
	public void StateChangesAnnounceTheLeavingThenTheEnteringAndTheIntroEndsWithTheRunnerRunning()
	{
		GameController lGame = Boot();
		List<string> lEvents = new List<string>();
		// Each handler records the old and new state. All four events carry the same
		// MainMenu>Intro pair, so only their order tells the phases apart.
		lGame.OnWillExitState += (o, n) => lEvents.Add("WillExit " + o + ">" + n);
		lGame.OnDidExitState += (o, n) => lEvents.Add("DidExit " + o + ">" + n);
		lGame.OnWillBeginState += (o, n) => lEvents.Add("WillBegin " + o + ">" + n);
		lGame.OnDidBeginState += (o, n) => lEvents.Add("DidBegin " + o + ">" + n);
		// A non-null handler is set first, so the Null check below proves that GameIntro clears
		// it.
		lGame.BackButtonFN = () => { };

		lGame.GameIntro();

		Assert.Equal(new[] { "WillExit MainMenu>Intro", "DidExit MainMenu>Intro", "WillBegin MainMenu>Intro", "DidBegin MainMenu>Intro" }, lEvents);
		Assert.Null(lGame.BackButtonFN);
		// The intro keeps the screen awake, and the forced menu in the next test restores
		// SystemSetting.
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);

		// Called directly, without waiting for the intro to finish, and it must still leave the
		// player Running.
		lGame.StartEndless();

		Assert.Equal(GameController.State.Endless, lGame.state);
		Assert.Equal(PlayerController.eState.Running, PlayerController.Instance.HugoState);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void AskingForTheStateItIsInChangesNothingUnlessForced()
	{
		GameController lGame = Boot();
		List<string> lBegun = new List<string>();
		lGame.OnDidBeginState += (o, n) => lBegun.Add(o + ">" + n);

		// With false, asking for the state it is already in raises no event.
		lGame.MainMenu(false);

		Assert.Empty(lBegun);

		// When forced, the same state is entered again and announced as MainMenu>MainMenu.
		lGame.MainMenu(true);

		Assert.Equal(new[] { "MainMenu>MainMenu" }, lBegun);
		Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
	}

	[Fact]
	public void BackKeyRunsTheHandlerOnReleaseButNotWhileTheWaitPanelOffersItsOwnCancel()
	{
		GameController lGame = Boot();
		int lBacks = 0;
		lGame.BackButtonFN = () => lBacks++;

		// Holding Escape for a frame does nothing, and the handler runs on the frame the key is
		// released.
		Input.SetKey(KeyCode.Escape, true);
		EngineLoop.Step();
		Assert.Equal(0, lBacks);
		Input.SetKey(KeyCode.Escape, false);
		EngineLoop.Step();
		Assert.Equal(1, lBacks);

		// While the wait panel shows its own cancel button, Escape does not reach BackButtonFN and
		// the panel's BackButton stays active.
		UI.Instance.DisplayWaitPanelWithCancelButton(true);
		Press(KeyCode.Escape);

		Assert.Equal(1, lBacks);
		Assert.True(UI.Instance.GetPanel("Wait").transform.Find("BackButton").gameObject.activeSelf);

		bool lCancelled = false;
		UI.Instance.OnWaitBackButtonPressed += () => lCancelled = true;
		// The cancel callback raises OnWaitBackButtonPressed. Once the panel is hidden, Escape
		// reaches the handler again and the count goes from 1 to 2.
		UI.Instance.WaitCancelButtonCallback();
		UI.Instance.DisplayWaitPanel(false);
		Press(KeyCode.Escape);

		Assert.True(lCancelled);
		Assert.False(UI.Instance.GetPanel("Wait").gameObject.activeSelf);
		Assert.Equal(2, lBacks);
	}

	[Fact]
	public void PausingTheAppMidRunFreezesItAndSavesTheDistanceAndResumingOpensThePauseMenu()
	{
		GameController lGame = Boot();
		Play(lGame);
		// One second of running carries the player far enough for the saved distance to pass 5.
		EngineLoop.StepSeconds(1f);

		// Pausing freezes time and at once writes the distance since the tutorial to the save,
		// equal to the stats value.
		EngineLoop.SendToAll("OnApplicationPause", true);

		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(lGame.stats.endlessDistanceSinceTutorial, Saved("EndlessDistanceSinceTutorial"));
		Assert.True(Saved("EndlessDistanceSinceTutorial") > 5f);

		// Resuming opens the pause menu and keeps time frozen rather than continuing the run.
		EngineLoop.SendToAll("OnApplicationPause", false);

		Assert.True(PauseMenu.Instance.IsActive());
		Assert.Equal(0f, Time.timeScale);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void FocusAndPauseTogetherPauseOnceAndAnAnnouncedResumeLeavesTheRunGoingOnlyOnce()
	{
		GameController lGame = Boot();
		Play(lGame);
		List<bool> lCalls = new List<bool>();
		lGame.PauseCallback += p => lCalls.Add(p);

		// The coming trip to the background is announced first. Focus loss plus pause then reaches
		// PauseCallback only once, time keeps running at 1, and the resume neither opens the pause
		// menu nor calls back twice.
		lGame.SkipPauseOnNextResume(true);
		EngineLoop.SendToAll("OnApplicationFocus", false);
		EngineLoop.SendToAll("OnApplicationPause", true);
		Assert.Equal(1f, Time.timeScale);
		EngineLoop.SendToAll("OnApplicationPause", false);
		EngineLoop.SendToAll("OnApplicationFocus", true);

		Assert.Equal(new[] { true, false }, lCalls);
		Assert.False(PauseMenu.Instance.IsActive());
		Assert.Equal(1f, Time.timeScale);

		// That resume used up the skip, so the next pause freezes time as usual.
		EngineLoop.SendToAll("OnApplicationPause", true);

		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void RunDistanceAfterTheTutorialIsCountedAndSavedWhenTheRunEnds()
	{
		GameController lGame = Boot();
		Play(lGame);
		EngineLoop.StepSeconds(2f);
		// Read before Death so that both saved distances can be matched to it within half a unit.
		float lDistance = PlayerController.Instance.Distance;

		PlayerController.Instance.Death();

		Assert.Equal(GameController.State.Death, lGame.state);
		Assert.InRange(Saved("EndlessDistanceSinceTutorial"), lDistance - 0.5f, lDistance + 0.5f);
		Assert.InRange(Saved("VegasDayDistance"), lDistance - 0.5f, lDistance + 0.5f);
	}

	[Fact]
	public void FinishingTheTutorialIsSavedAndMovesTheFirstTimeStageOnlyForward()
	{
		// Built without Boot. Setting the flag alone writes TutorialComplete to the save and moves
		// FTUX.Level to Free1v1Entry.
		RunScene lScene = RunScene.Create();

		lScene.Game.tutorialComplete = true;

		bool lSaved;
		User.Instance.GetSetting("TutorialComplete", out lSaved);
		Assert.True(lSaved);
		Assert.Equal(FTUX.Stage.Free1v1Entry, FTUX.Level);

		// With the stage already Done, clearing and setting the flag again leaves it at Done, so
		// the stage only moves forward.
		FTUX.Level = FTUX.Stage.Done;
		lScene.Game.tutorialComplete = false;
		lScene.Game.tutorialComplete = true;

		Assert.Equal(FTUX.Stage.Done, FTUX.Level);

		lScene.Game.tutorialComplete = false;
		// Switching the game type to Tournament sets the flag back to true.
		lScene.Game.ActiveGameType = GameController.GameType.Tournament;

		Assert.True(lScene.Game.tutorialComplete);
	}

	/// <summary>The lane item layers of the tracks laid out ahead.</summary>
	static List<string> LaneItems(GameController pGame)
	{
		List<string> lLayers = new List<string>();
		foreach (TrackNode lNode in pGame.endlessController.builder.activeTracks)
		{
			// layerPath can be null for a node, which is why the callers check for null before
			// EndsWith.
			lLayers.Add(lNode.GetLayerMgr(TrackNode.LayerMgrId.LaneItem).layerPath);
		}
		return lLayers;
	}

	[Fact]
	public void StartingTracksAreTheTutorialUntilItIsDoneThenEndWhereTheStretchRunSoFarEndsButNoSooner()
	{
		GameController lGame = Boot();
		Assert.Contains(LaneItems(lGame), l => l != null && l.EndsWith("/Tutorial.prefab"));

		lGame.tutorialComplete = true;
		// Worked example: after 1900 on the stretch, the first theme transition lies at
		// intialTransitionDistance − 1900, the value SceneBuilder.Get returns for
		// nextThemeTransitionDistance.
		lGame.stats.vegasDayDistance = 1900f;
		lGame.MainMenu(true);

		Assert.DoesNotContain(LaneItems(lGame), l => l != null && l.EndsWith("/Tutorial.prefab"));
		Assert.Equal(lGame.endlessController.intialTransitionDistance - 1900f, (float)SceneBuilder.Get(lGame.endlessController, "nextThemeTransitionDistance"));

		// Here the subtraction would give −500, and the expected distance is transitionMinDistance
		// instead.
		lGame.stats.vegasDayDistance = lGame.endlessController.intialTransitionDistance + 500f;
		lGame.MainMenu(true);

		Assert.Equal(lGame.endlessController.transitionMinDistance, (float)SceneBuilder.Get(lGame.endlessController, "nextThemeTransitionDistance"));

		// ResetTutorial clears the flag, zeroes the saved VegasDayDistance and brings the tutorial
		// tracks back.
		lGame.ResetTutorial();

		Assert.False(lGame.tutorialComplete);
		Assert.Equal(0f, Saved("VegasDayDistance"));
		Assert.Contains(LaneItems(lGame), l => l != null && l.EndsWith("/Tutorial.prefab"));
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void ResettingTheLaneItemsBringsBackTheCoinsAlreadyCollected()
	{
		GameController lGame = Boot();
		Play(lGame);
		// Waits until the UI counts three coins, then counts the coin pickups still in the scene.
		BootTests.StepUntil(() => UI.Instance.m_Coins >= 3);
		int lShown = UnityEngine.Object.FindObjectsOfType<CoinPickup>().Length;

		// After one step every collected coin is back, so the scene count grows by exactly the
		// UI's coin total.
		lGame.ResetLaneItemsNextFixedUpdate();
		EngineLoop.Step();

		Assert.Equal(lShown + (int)UI.Instance.m_Coins, UnityEngine.Object.FindObjectsOfType<CoinPickup>().Length);
	}

	[Fact]
	public void OnceConnectedTheDeviceRegistersForPushAndItsLocaleAfterTenSeconds()
	{
		Boot();
		BootTests.StepUntil(() => ConnectivityMonitor.Primary.CurrentlyOnline);
		Server.Player lPlayer = Server.Current.GetPlayer(AnonymousIdentifierManager.AnonymousIdentifier);

		// Nine seconds after going online the player has no push registration yet. By 10.5 seconds
		// GCM is set up, the registration starts with gcm-, the language is en, and the offset
		// matches the local UTC offset in milliseconds within one second.
		EngineLoop.StepSeconds(9f);

		Assert.Null(lPlayer.PushRegistration);

		EngineLoop.StepSeconds(1.5f);

		Assert.True(GCM.Initialized);
		Assert.StartsWith("gcm-", lPlayer.PushRegistration);
		Assert.Equal("en", lPlayer.LanguageCode);
		long lOffset = (long)(DateTime.Now - DateTime.UtcNow).TotalMilliseconds;
		Assert.InRange(lPlayer.TimeZoneOffset, lOffset - 1000, lOffset + 1000);
	}

	[Fact]
	public void ARestoredFacebookSessionIsRewardedOnlyTheFirstTimeEver()
	{
		// A new temporary prefs folder keeps the first-time check apart from other tests' saves.
		string lPrefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "GameControllerTests-" + Guid.NewGuid().ToString("N"));
		System.IO.Directory.CreateDirectory(lPrefs);
		EngineLoop.Reset(lPrefs);
		// Logging in and saving before the first boot leaves a session for the game to restore at
		// startup.
		Facebook.Unity.FB.LogInWithReadPermissions(null, null);
		PlayerPrefs.Save();

		GameController lGame = Boot(lPrefs);
		BootTests.StepUntil(() => UISingletonScreen<FacebookReward>.Instance.IsScreenActive, 5f);

		Assert.True(UISingletonScreen<FacebookReward>.Instance.IsScreenActive);
		Assert.True(lGame.hasFBLoggedInEver);
		// Saved again before the second Boot of the same folder. On that boot the player's
		// FacebookId is set, but the reward screen does not open.
		EngineLoop.Step();
		PlayerPrefs.Save();

		Boot(lPrefs);
		EngineLoop.StepSeconds(3f);

		Assert.Equal(Facebook.Unity.FB.k_LocalUserId, Server.Current.GetPlayer(AnonymousIdentifierManager.AnonymousIdentifier).FacebookId);
		Assert.False(UISingletonScreen<FacebookReward>.Instance.IsScreenActive);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TheCatalogueReadyFromTheCacheAndAgainFromTheServerPaysAPurchaseOnce()
	{
		Boot();
		BootTests.StepUntil(() => ConnectivityMonitor.Primary.CurrentlyOnline);
		// Five more steps give the catalogue time to become ready from the cache and again from
		// the server. The purchase must still add the pack's gems only once.
		EngineLoop.Step(5);
		StoreItem lPack = Array.Find(Array.Find(Server.Current.StoreFronts.StoreFronts, f => f.Name == "Currency").Items, i => i.Name == "gemspack1");
		int lGems;
		User.Instance.GetSetting("Currency_Gems", out lGems);

		// PayNext lets the next purchase succeed, so the gem count grows by exactly the first
		// reward's Gems.
		Unibiller.PayNext();
		InAppPurchaseManager.Instance.PerformPurchase((InAppPurchaseCost)lPack.Costs[0]);
		EngineLoop.Step(2);

		int lNow;
		User.Instance.GetSetting("Currency_Gems", out lNow);
		Assert.Equal(lGems + ((GemRewardPackage)lPack.Rewards[0]).Gems, lNow);
	}

	[Fact]
	public void SettingsChangedDuringARunReachTheSaveOnlyOnceTheRunEnds()
	{
		string lPrefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "GameControllerTests-" + Guid.NewGuid().ToString("N"));
		System.IO.Directory.CreateDirectory(lPrefs);
		GameController lGame = Boot(lPrefs);
		Play(lGame);
		// The save file in the prefs folder, whose text is searched for the key.
		string lSaves = System.IO.Path.Combine(lPrefs, "PlayerPrefs.txt");

		// Changed mid-run, the setting is not in the file after two steps. It appears only after
		// Death and two more steps.
		User.Instance.SetSetting("Boost_BoostStart", 3);
		EngineLoop.Step(2);

		Assert.DoesNotContain("Boost_BoostStart", System.IO.File.ReadAllText(lSaves));

		PlayerController.Instance.Death();
		EngineLoop.Step(2);

		Assert.Contains("Boost_BoostStart", System.IO.File.ReadAllText(lSaves));
	}
}
