/*
 * Drives the daily word across runs. Letter pickups advance the word and a finished word ends the
 * run on its own end screen, where the reward can be doubled and collected once. Scenes built on a
 * shared save folder carry progress into later days, and the clock offset or offline server
 * setting is applied inside each scene's setup callback, before the word is loaded.
 */
using System;
using FuzzNetClient.FuzzServer;
using UnityEngine;
using Xunit;

public class DailyWordTests
{
	/// <summary>
	/// Reads an integer user setting so progress and coin balances can be compared as plain
	/// numbers.
	/// </summary>
	static int Setting(string pKey)
	{
		int lValue;
		User.Instance.GetSetting(pKey, out lValue);
		return lValue;
	}

	static void SpellTheWord(RunScene pScene)
	{
		// The start index is read once from the current progress and each pickup adds one letter,
		// so this picks up exactly the letters still missing. From progress 1 in a five-letter
		// word, for example, it makes four pickups.
		for (int i = LetterPickupManager.Instance.Progress; i < LetterPickupManager.Instance.CurrentWord.Length; i++)
		{
			pScene.Pickups.OnPickup(null, "Pickup_LetterPickup", true);
		}
	}

	/// <summary>
	/// The daily word's end screen as the program's scene makes it, under the run's UI root.
	/// </summary>
	static DailyChallengeEndScreen EndScreen(RunScene pScene)
	{
		// Builds the scene's screens under the UI root first, because the end screen is then
		// looked up with inactive children included.
		RaceTrackScene.Screens(pScene.UiRoot, typeof(DailyChallengeEndScreen));
		return SocialScreens.DailyEnd(pScene.UiRoot.GetComponentInChildren<DailyChallengeEndScreen>(true));
	}

	/// <summary>
	/// Ends the run: the end flow shows its first screen.
	/// </summary>
	static UIScreenBase EndTheRun(RunScene pScene)
	{
		pScene.Ui.SetupEndGameFlow();
		// Half a second gives the end flow time to bring up its first screen before the top screen
		// is read.
		EngineLoop.StepSeconds(0.5f);
		return UIScreenBase.TopScreen;
	}

	[Fact]
	public void FinishedDailyWordEndsTheRunWithItsRewardToCollectOnce()
	{
		DailyChallengeEndScreen lScreen = null;
		// The end screen is captured during setup so later asserts can compare it by identity with
		// the top screen.
		RunScene lScene = RunScene.Create(s => lScreen = EndScreen(s));
		lScene.StartRun();
		LetterPickupManager lWords = LetterPickupManager.Instance;
		Assert.True(lWords.WordActive);
		lScene.Pickups.OnPickup(null, "Pickup_LetterPickup", true);
		// A single pickup moves the stored progress to 1 and the current letter to the word's
		// second character.
		Assert.Equal(1, Setting("LetterPickupProgress"));
		Assert.Equal(lWords.CurrentWord[1], lWords.GetCurrentLetter());
		SpellTheWord(lScene);
		Assert.True(lWords.TodayComplete);

		// The runner falls and the save-me offer runs out: the run ends on the word's screen.
		User.Instance.SetSetting("SaveMe_OfferFreeGems", false);
		lScene.Player.Death();
		// Save-me gems are turned off first, so the offer just runs out and the run goes on to the
		// end flow.
		BootTests.StepUntil(() => !SaveMeScreen.Instance.IsScreenActive);
		Assert.Same(lScreen, UIScreenBase.TopScreen);
		// The word's letters animate in, then the reward popup offers the day's coins; its Double shows the advert and counts them up to twice.
		EngineLoop.StepSeconds(8f);
		Transform lPopup = lScreen.transform.Find("m_CompletePopup");
		Assert.True(lPopup.gameObject.activeSelf);
		int lReward = lScene.Game.dailyRewards[0].quantity;
		// The coin counter's label is reached through private fields, and it starts at the day's
		// reward quantity.
		UILabel lCoins = (UILabel)SceneBuilder.Get(SceneBuilder.Get(lScreen, "m_CoinCounter"), "m_PrimaryLabel");
		Assert.Equal(lReward.ToString(), lCoins.text);
		UIScene.Click(lPopup.Find("m_DoubleButton").GetComponent<UIButton>());
		EngineLoop.StepSeconds(3f);
		// Doubling counts the label up to twice the reward, for example 50 to 100, within the
		// three seconds stepped.
		Assert.Equal((lReward * 2).ToString(), lCoins.text);
		UIScene.Click(lPopup.Find("m_CollectButton").GetComponent<UIButton>());
		UIScene.Click(lScreen.transform.Find("m_FullScreenButton").GetComponent<UIButton>());
		EngineLoop.Step(2);

		Assert.Equal(lReward * 2, Setting("Currency_Coins"));
		Assert.False(lScreen.IsScreenActive);
		// A second call to apply the reward leaves the balance at twice the reward, so the reward
		// is paid once.
		lWords.ApplyDailyReward(false);
		Assert.Equal(lReward * 2, Setting("Currency_Coins"));
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void StreakGrowsOnTheNextDayOnlyAfterAFinishedWord()
	{
		// A fresh temporary folder per test keeps this save apart from other tests, while every
		// scene created in this test shares it.
		string lFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gameplay2-daily-" + Guid.NewGuid());
		DailyChallengeEndScreen lScreen = null;
		RunScene lScene = RunScene.Create(s => lScreen = EndScreen(s), lFolder);
		SpellTheWord(lScene);
		EndTheRun(lScene);
		lScreen.Next();
		EngineLoop.Step(2);
		lScreen.Collect();
		EngineLoop.Step();

		// A one-day clock offset after a finished word moves the challenge index to 1 and resets
		// the progress and the given-reward flag.
		RunScene.Create(s => Server.Current.ClockOffset = TimeSpan.FromDays(1), lFolder);
		Assert.Equal(1, LetterPickupManager.Instance.DailyChallengeIndex);
		Assert.Equal(0, LetterPickupManager.Instance.Progress);
		Assert.False(LetterPickupManager.Instance.HasRewardBeenGiven);
		EngineLoop.Step();

		RunScene.Create(s => Server.Current.ClockOffset = TimeSpan.FromDays(2), lFolder);
		// Two days on, with nothing spelled on the day before, the index is back at 0.
		Assert.Equal(0, LetterPickupManager.Instance.DailyChallengeIndex);
	}

	[Fact]
	public void OfflineTheWordAndItsProgressComeFromTheLastAnswerKept()
	{
		string lFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gameplay2-daily-" + Guid.NewGuid());
		RunScene lScene = RunScene.Create(null, lFolder);
		string lWord = LetterPickupManager.Instance.CurrentWord;
		lScene.Pickups.OnPickup(null, "Pickup_LetterPickup", true);
		EngineLoop.Step();

		// The second scene loads from the same folder with the server offline, so the word and
		// progress must come from what the first scene stored.
		RunScene.Create(s => Server.Current.Online = false, lFolder);

		Assert.False(string.IsNullOrEmpty(lWord));
		Assert.Equal(lWord, LetterPickupManager.Instance.CurrentWord);
		Assert.Equal(1, LetterPickupManager.Instance.Progress);
		Assert.True(LetterPickupManager.Instance.WordActive);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void LetterModelShowsTheWordsNextLetterEachTimeItIsPlaced()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();
		GameObject lModel = new GameObject("Pickup_LetterPickup");
		lModel.SetActive(false);
		Transform lRoot = SceneBuilder.Child(lModel.transform, "Letters");
		// One child per letter, named Letter_ plus the letter, for the pickup to switch on.
		for (char c = 'a'; c <= 'z'; c++)
			SceneBuilder.Child(lRoot, "Letter_" + c);
		SceneBuilder.Add<LetterPickup>(lModel, l =>
		{
			l.ModelType = lScene.Pickups.FindPickupFromTag("Pickup_LetterPickup").DataReference;
			l.letterModelRoot = lRoot;
		});
		string lWord = LetterPickupManager.Instance.CurrentWord;
		// Only active transforms are returned, and the root's own entry gives an empty string
		// because its parent is the model. Dropping the seven characters of Letter_ leaves the
		// shown letter, which is uppercased.
		Func<string> lShown = () => string.Concat(Array.ConvertAll(lRoot.GetComponentsInChildren<Transform>(), t => t.parent == lRoot ? t.name.Substring(7).ToUpper() : ""));

		lModel.SetActive(true);
		Assert.Equal(char.ToUpper(lWord[0]).ToString(), lShown());

		lScene.Pickups.OnPickup(null, "Pickup_LetterPickup", true);
		// Turning the model off and on places it again, which must choose the word's next letter.
		lModel.SetActive(false);
		lModel.SetActive(true);

		Assert.Equal(char.ToUpper(lWord[1]).ToString(), lShown());
		Assert.Empty(RunScene.Exceptions());
	}
}
