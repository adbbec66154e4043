/*
 * Plays the week's event challenges and friend score challenges through the whole booted game and
 * the server. RunToTheRewards is shared by the tests: it starts an endless run, waits for the
 * crash, presses through the goals screen and closes the rewards message, leaving the challenge
 * reward panel to inspect. Tests check caching across an offline restart, tier rewards paid from a
 * run's score, the menu badge for ended challenges driven by a server clock offset, a friend's
 * challenge chased and gloated over, and the best result kept until Facebook logout.
 */
using System;
using System.IO;
using FuzzNetClient.FuzzServer;
using FuzzNetClient.HugoTrollRace2.Challenge;
using FuzzNetClient.HugoTrollRace2.FriendChallenge;
using UnityEngine;
using Xunit;

/// <summary>
/// The week's event challenges against the server stand-in (Resources/FuzzServer/EventChallenges:
/// 1 = score in a run, tiers 10/20/40 paying 250 coins, 500 coins, 5 gems; 2 = coins over the
/// week): fetched once online and kept for an offline start, earned by a run's stats and paid out.
/// </summary>
public class EventChallengeTests
{
	[Fact]
	public void ChallengesAreFetchedOnceOnlineAndRestoredFromTheCacheOnAnOfflineStart()
	{
		// A fresh prefs file shared by both starts, so the cache saved online is there for the
		// offline one.
		string lPrefs = Path.Combine(Path.GetTempPath(), "prefs-" + System.Guid.NewGuid().ToString("N"));
		SocialWorld.Boot(lPrefs);
		EngineLoop.StepSeconds(2.0f);
		Assert.Equal(2, ChallengeManager.Instance.EventChallenges.Count);
		((FuzznetEventChallenge)ChallengeManager.Instance.GetEventChallengeByID(1)).m_IsBronzeComplete = true;
		ChallengeManager.Instance.SaveChallengeCache();
		// SaveChallengeCache alone is not enough; the prefs must reach the file before the
		// restart.
		PlayerPrefs.Save();

		// No connection since the game started again.
		BootTests.Start(lPrefs);
		Server.Current.Online = false;
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.MainMenu);
		EngineLoop.StepSeconds(2.0f);

		Assert.Equal(2, ChallengeManager.Instance.EventChallenges.Count);
		Assert.True(((FuzznetEventChallenge)ChallengeManager.Instance.GetEventChallengeByID(1)).m_IsBronzeComplete);
		SocialWorld.NoExceptions();
	}

	/// <summary>
	/// From the main menu: Play, a run to the crash, the goals screen passed, and the message of the
	/// rewards the run earned; returns the run's score once the rewards are shown.
	/// </summary>
	internal static int RunToTheRewards()
	{
		UISingletonScreen<MainMenuScreen>.Instance.OnEndlessClick();
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.Death);
		// Read at the crash, before the goals screen and rewards change the UI.
		int lScore = UI.Instance.m_Score;
		BootTests.StepUntil(() =>
		{
			GoalsEndScreen lGoals = UIScreenBase.TopScreen as GoalsEndScreen;
			// Next is pressed only every 30 frames, giving the goals screen time between presses.
			if (lGoals != null && Time.frameCount % 30 == 0)
			{
				lGoals.Next();
			}
			return UIScreenBase.TopScreen is Message;
		});
		// Event rewards have not been paid yet, so the coin balance holds just the run's coins.
		Assert.Equal(0, SocialWorld.Balance("Currency_Coins") - UI.Instance.m_Coins);
		UIScene.Answer("Tick");
		EngineLoop.Step();
		return lScore;
	}

	private static ChallengeRewardScreen Rewards()
	{
		return UI.Instance.GetPanel("Reward").GetComponent<ChallengeRewardScreen>();
	}

	[Fact]
	public void RunsScoreEarnsTheTiersItReachesPaidWhenTheRewardsAreViewedAndPostsItsBest()
	{
		SocialWorld.Boot();
		User.Instance.SetSetting("Currency_Coins", 0);
		User.Instance.SetSetting("Currency_Gems", 0);

		int lScore = RunToTheRewards();

		SocialWorld.NoExceptions();
		// The score reaches all three tiers of challenge 1, paying 250 + 500 coins on top of the
		// run's own coins.
		Assert.Equal(750 + UI.Instance.m_Coins, SocialWorld.Balance("Currency_Coins"));
		FuzznetEventChallenge lChallenge = (FuzznetEventChallenge)ChallengeManager.Instance.GetEventChallengeByID(1);
		Assert.True(lChallenge.m_IsComplete);
		Assert.Equal(5, SocialWorld.Balance("Currency_Gems"));
		// The run's score is posted as the player's entry on the challenge's board.
		Assert.Equal(lScore, Server.Current.Boards["Challenge_1"][SocialWorld.Me]);
		Assert.Equal(new[] { "Challenge Summary Score 10", "Challenge Summary Score 20", "Challenge Summary Score 40" }, Array.ConvertAll(Rewards().GetComponentsInChildren<ChallengeRewardTile>(), t => t.m_ChallengeSummary.text));
	}

	[Fact]
	public void MenusBadgeCountsTheChallengesThatHaveEnded()
	{
		SocialWorld.Boot();
		UISprite lBadge = UI.Instance.GetSprite("ManagedSprite MainMenu Notifications");
		// An hour into next week: both challenges (3 and 7 days long) have just begun.
		DateTime lNow = DateTime.UtcNow;
		// Moves to the next Monday plus one hour. On a Wednesday (3), (3 + 6) % 7 = 2 days since
		// Monday, so the target is 7 − 2 = 5 days ahead; on a Monday it is 7 days ahead. The
		// offset is that moment minus now.
		Server.Current.ClockOffset = lNow.Date.AddDays(7 - ((int)lNow.DayOfWeek + 6) % 7).AddHours(1) - lNow;
		ChallengeManager.Instance.RequestEventChallenges();
		EngineLoop.StepSeconds(2.0f);
		UI.Instance.EndGameCompleteRestartMainMenuNoFade();
		// Neither challenge has ended, so the badge stays hidden.
		Assert.False(lBadge.gameObject.activeSelf);

		// Four days on, the 3-day challenge has ended and the 7-day one has not, so the badge
		// shows 1.
		Server.Current.ClockOffset += TimeSpan.FromDays(4);
		UI.Instance.EndGameCompleteRestartMainMenuNoFade();

		SocialWorld.NoExceptions();
		Assert.True(lBadge.gameObject.activeSelf);
		Assert.Equal("1", UI.Instance.GetLabel("ManagedLabel MainMenu Notifications").text);
	}

	[Fact]
	public void FriendsScoreChallengeBeatenInARunIsChasedPaysAGemIsCompletedAndGloatedOver()
	{
		SocialWorld.Boot();
		SocialWorld.LogIn();
		EngineLoop.StepSeconds(2.0f);
		// Ann's score of 10 is low enough for the run to beat.
		FriendChallenge lSent = new FriendChallenge { ChallengeId = 5, LeaderboardType = "score", Result = 10, State = "open" };
		lSent.Challenger.DisplayName = "ann";
		Server.Current.FriendChallenges.Add(new Server.StoredFriendChallenge { Recipient = SocialWorld.Me, Challenge = lSent });
		User.Instance.SetSetting("Currency_Gems", 0);
		System.Collections.Generic.List<FriendChallenge> lOpen = null;
		ChallengeManager.Instance.RequestFriendChallenges(l => lOpen = l);
		EngineLoop.Step(2);

		ChallengeManager.Instance.AttemptFriendChallenge(lOpen[0]);
		// A player past the tutorial, whose runs chase a friend.
		GameController.Instance.tutorialComplete = true;
		UISingletonScreen<MainMenuScreen>.Instance.OnEndlessClick();
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.Endless);
		EngineLoop.Step(2);
		Assert.Equal("ann", HUDEndlessPage.Instance._friendChaser.DisplayableFriendChase.name);
		RunToTheRewards();

		SocialWorld.NoExceptions();
		// One gem for beating ann's challenge and five for the event challenge's top tier.
		Assert.Equal(1 + 5, SocialWorld.Balance("Currency_Gems"));
		Assert.Equal("complete", lSent.State);
		ChallengeRewardTile lBeaten = Rewards().GetComponentsInChildren<ChallengeRewardTile>()[0];
		UIScene.Click(lBeaten.m_ShareButton);
		Assert.Equal("Challenge Friend Victory Gloat ann", Facebook.Unity.FB.Shares[0].Value);
		// The share button hides once it has been used.
		Assert.False(lBeaten.m_ShareButton.gameObject.activeSelf);
		UIScene.Click(Rewards().m_ClaimButton);
		Assert.Null(ChallengeManager.Instance.ActiveFriendChallenge);
	}

	[Fact]
	public void OnlyABetterResultIsKeptAsTheBestUntilThePlayerLogsOutOfFacebook()
	{
		SocialWorld.Boot();
		SocialWorld.LogIn();
		EngineLoop.StepSeconds(2.0f);
		FuzznetChallengeBasic lChallenge = ChallengeManager.Instance.GetEventChallengeByID(1);
		// Two entries with the lower one second, so only the better one should stand.
		ChallengeManager.Instance.SubmitEntryToChallengeLeaderboard(lChallenge, 30);
		ChallengeManager.Instance.SubmitEntryToChallengeLeaderboard(lChallenge, 20);
		EngineLoop.Step(2);
		Assert.Equal(30, SocialWorld.Balance("Challenge_Best_1"));
		Assert.Equal(30, Server.Current.Boards["Challenge_1"][SocialWorld.Me]);

		UIScene.Click(UI.Instance.GetButton("SettingsButton"));
		EngineLoop.Step(2);
		// Row 2 of the settings table; the assertions below show that it logged the player out of
		// Facebook.
		SettingsScreenTests.ClickRow(UISingletonScreen<SettingsScreen>.Instance.m_table.transform, 2);
		EngineLoop.Step(3);
		ChallengeManager.Instance.SubmitEntryToChallengeLeaderboard(lChallenge, 20);

		SocialWorld.NoExceptions();
		Assert.False(FacebookLoginManager.Singleton.IsLoggedIn());
		// After logout the earlier best no longer applies, so 20 becomes the best.
		Assert.Equal(20, SocialWorld.Balance("Challenge_Best_1"));
	}
}
