using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A run on the program's "Day" theme (host/TrackScene) from the host's start, as the program's
/// player steers it, meets the theme's ring pickup and the pickups of a returning player's run.
/// </summary>
public class TrackPickupThemeTests
{
	[Fact]
	public void ARingGrowsAsTheRunnerNearsAndOnceTakenItsCoinsAreDrawnInAndTaken()
	{
		RingPickup lRing = null;
		Assert.True(TrackThemeTests.DriveRuns(120f, () => (lRing = Object.FindObjectsOfType<RingPickup>().FirstOrDefault(r => r.gameObject.activeInHierarchy
			&& Mathf.Abs(r.transform.position.x - PlayerController.Instance.m_HugoTransform.position.x) < 1f && r.transform.position.z > PlayerController.Instance.m_HugoTransform.position.z + 12f
			&& r.transform.position.z < PlayerController.Instance.m_HugoTransform.position.z + 30f)) != null));
		CoinPickup[] lCoins = lRing.GetComponentsInChildren<CoinPickup>();
		int lTaken = UI.Instance.m_Coins;
		Assert.Equal(Vector3.zero, lCoins[0].transform.localScale);

		BootTests.StepUntil(() => lCoins.All(c => !c.gameObject.activeSelf), 5f);

		Assert.Equal(TrackScene.kRingCoins, lCoins.Length);
		Assert.All(lCoins, c => Assert.False(c.gameObject.activeSelf));
		Assert.True(UI.Instance.m_Coins - lTaken >= TrackScene.kRingCoins);
		Assert.Empty(EngineLoop.Errors.FindAll(e => e.Contains("Exception")));
	}

	[Fact]
	public void OnceThePurchaseTutorialIsClosedARunTakesALetterOfTheDailyWord()
	{
		string lPrefs = Prefs();
		// The first run (the tutorial's) ends at the wall; back at the main menu the purchase tutorial shows and the player closes it.
		GameControllerTests.Boot(lPrefs);
		UI.Instance.PlayEndlessStartCallback(true);
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.Death, 120f);
		BootTests.EndRun();
		((ScoreEndFlow)UIScreenBase.TopScreen).OnContinueClick();
		BootTests.StepUntil(() => PurchaseTutorial.Instance.IsScreenActive);
		UIScene.Click(PurchaseTutorial.Instance.transform.Find("InnerPurchaseTutorial/Close").GetComponent<UIButton>());
		PlayerPrefs.Save();

		Assert.True(TrackThemeTests.DriveRuns(180f, () => LetterPickupManager.Instance.Progress > 0, null, lPrefs));
		int lSaved;
		User.Instance.GetSetting("LetterPickupProgress", out lSaved);
		Assert.Equal(1, lSaved);
		Assert.Empty(EngineLoop.Errors.FindAll(e => e.Contains("Exception")));
	}

	/// <summary>
	/// The run's box is collected on the score screen, whose Collect opens the shootout; its kick
	/// opens the box and credits the prize shown, then the kicks' purchase screen follows and Leave
	/// returns to the main menu.
	/// </summary>
	[Fact]
	public void AReturningPlayerWithTodaysWordDoneTakesAMysteryBoxAndTheScoreScreensCollectKicksItOpen()
	{
		string lPrefs = Prefs();
		GameControllerTests.Boot(lPrefs);
		// The returning player: the first-time flow done, the mystery box's tutorial lock passed, today's word collected and its reward given.
		FTUX.Level = FTUX.Stage.Done;
		TutorialController.ForceUnlock(TutorialController.eTutorialLock.PickupMysteryBox);
		User.Instance.SetSetting("LetterPickupProgress", LetterPickupManager.Instance.CurrentWord.Length);
		User.Instance.SetSetting("HasAwardedDailyPrize", true);
		PlayerPrefs.Save();

		Assert.True(TrackThemeTests.DriveRuns(180f, () => PlayerController.Instance.MysteryBoxesCollected > 0, null, lPrefs));
		TrackThemeTests.Crash();
		BootTests.EndRun();
		Transform lScore = UIScreenBase.TopScreen.transform;
		Assert.False(lScore.Find("m_ButtonPlay").gameObject.activeSelf);
		UIScene.Click(lScore.Find("m_ButtonCollect").GetComponent<UIButton>());
		PenaltyShootoutPage lPage = UISingletonScreen<PenaltyShootoutPage>.Instance;
		BootTests.StepUntil(() => lPage.IsScreenActive, 5f);
		string[] lSaved = { "Currency_Coins", "Currency_Gems", "Boost_BoostStart", "Boost_ScoreBoost", "Tokens_" + CharacterManager.Instance.CharacterName };
		int[] lBefore = System.Array.ConvertAll(lSaved, SocialWorld.Balance);

		DailyShootoutTests.Click(lPage, "Kick");

		string lPrize = lPage.transform.Find("m_PrizeLabel").GetComponent<UILabel>().text;
		Assert.Matches(@"^\d+ Mystery Box \w", lPrize);
		int lWon = int.Parse(lPrize.Split(' ')[0]);
		Assert.Contains(lWon, lSaved.Select((k, i) => SocialWorld.Balance(k) - lBefore[i]));
		DailyShootoutPurchase lPurchase = UISingletonScreen<DailyShootoutPurchase>.Instance;
		Assert.True(lPurchase.IsScreenActive);
		DailyShootoutTests.Click(lPurchase, "CancelRetry");
		Assert.False(lPage.IsScreenActive);
		Assert.Same(UISingletonScreen<MainMenuScreen>.Instance, UIScreenBase.TopScreen);
		Assert.Empty(EngineLoop.Errors.FindAll(e => e.Contains("Exception")));
	}

	[Fact]
	public void ARunTakesAWeeklyHuntTokenAndTheEndFlowPaysTheWeeksPrize()
	{
		// A week that asks for one token: the one the run takes completes it.
		Assert.True(TrackThemeTests.DriveRuns(180f, () => WeeklyHuntManager.Instance.WaitingToAwardPrize, () => WeeklyHuntManager.Instance.m_huntData[0].m_tokenQuantity = 1));
		Assert.Equal(1, SocialWorld.Balance("HuntCount1"));
		TrackThemeTests.Crash();
		BootTests.StepUntil(() => UIScreenBase.TopScreen is CelebrityScoopEndFlow);
		EngineLoop.StepSeconds(0.5f);
		int lCoins = SocialWorld.Balance("Currency_Coins");
		UIScene.Click(CelebrityScoopEndFlow.Instance.transform.Find("Collect").GetComponent<UIButton>());

		Assert.Equal(lCoins + 50, SocialWorld.Balance("Currency_Coins"));
		Assert.False(WeeklyHuntManager.Instance.WaitingToAwardPrize);
		Assert.Empty(EngineLoop.Errors.FindAll(e => e.Contains("Exception")));
	}

	static string Prefs()
	{
		string lPrefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "TrackPickupThemeTests-" + System.Guid.NewGuid().ToString("N"));
		System.IO.Directory.CreateDirectory(lPrefs);
		return lPrefs;
	}
}
