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
		string lPrefs = Path.Combine(Path.GetTempPath(), "prefs-" + System.Guid.NewGuid().ToString("N"));
		SocialWorld.Start(lPrefs);
		ChallengeManager lManager = SocialWorld.Add<ChallengeManager>("ChallengeManager");
		EngineLoop.StepSeconds(2.0f);
		Assert.Equal(2, lManager.EventChallenges.Count);
		((FuzznetEventChallenge)lManager.GetEventChallengeByID(1)).m_IsBronzeComplete = true;
		lManager.SaveChallengeCache();
		PlayerPrefs.Save();

		SocialWorld.Start(lPrefs);
		Server.Current.Online = false;
		lManager = SocialWorld.Add<ChallengeManager>("ChallengeManager");
		EngineLoop.StepSeconds(2.0f);

		Assert.Equal(2, lManager.EventChallenges.Count);
		Assert.True(((FuzznetEventChallenge)lManager.GetEventChallengeByID(1)).m_IsBronzeComplete);
		SocialWorld.NoErrors();
	}

	/// <summary>
	/// The reward panel, registered while the interface is set up and hidden until shown.
	/// </summary>
	private static ChallengeRewardScreen RewardPanel()
	{
		ChallengeRewardScreen lRewards = SocialWorld.Add<ChallengeRewardScreen>(SocialWorld.Panel("Reward", SocialWorld.Root), r =>
		{
			r.m_RewardTileTemplate = SocialWorld.Prefab<ChallengeRewardTile>("RewardTile");
			GameObject lScroll = new GameObject("Scroll", typeof(UIPanel), typeof(UIScrollView));
			lScroll.transform.SetParent(r.transform, false);
			r.m_RewardsGrid = new GameObject("Grid").AddComponent<UIGrid>();
			r.m_RewardsGrid.transform.SetParent(lScroll.transform, false);
			foreach (string lTotal in new[] { "Coins", "Gems", "Boards", "Boosts" })
			{
				new GameObject("ManagedLabel RewardTotal " + lTotal, typeof(UILabel)).transform.SetParent(r.transform, false);
			}
		});
		lRewards.gameObject.SetActive(false);
		return lRewards;
	}

	[Fact]
	public void RunsScoreEarnsTheTiersItReachesPaidWhenTheRewardsAreViewedAndPostsItsBest()
	{
		RunScene lScene = MatchScene.Create();
		ChallengeRewardScreen lRewards = RewardPanel();
		EngineLoop.StepSeconds(2.0f);
		User.Instance.SetSetting("Currency_Coins", 0);
		lScene.StartRun();
		ChallengeManager.Instance.m_CanShowRewards = true;
		EngineLoop.StepSeconds(2.0f);
		int lScore = (int)lScene.Ui.m_Score;
		Assert.InRange(lScore, 20, 39);

		lScene.Ui.SetupEndGameFlow();
		EngineLoop.Step(3);
		Assert.Equal(0, SocialWorld.Balance("Currency_Coins"));
		Message.Instance.OnTickPressed();
		EngineLoop.Step();

		SocialWorld.NoExceptions();
		Assert.Equal(750, SocialWorld.Balance("Currency_Coins"));
		FuzznetEventChallenge lChallenge = (FuzznetEventChallenge)ChallengeManager.Instance.GetEventChallengeByID(1);
		Assert.True(lChallenge.m_IsSilverComplete);
		Assert.False(lChallenge.m_IsComplete);
		Assert.Equal(lScore, Server.Current.Boards["Challenge_1"][SocialWorld.Me]);
		Assert.Equal(new[] { "Challenge Summary Score 10", "Challenge Summary Score 20" }, Array.ConvertAll(lRewards.GetComponentsInChildren<ChallengeRewardTile>(), t => t.m_ChallengeSummary.text));
	}

	[Fact]
	public void MenusBadgeCountsTheChallengesThatHaveEnded()
	{
		RunScene lScene = MatchScene.Create();
		UISprite lBadge = SocialWorld.Add<UISprite>("ManagedSprite MainMenu Notifications");
		UILabel lCount = SocialWorld.Add<UILabel>("ManagedLabel MainMenu Notifications");
		// An hour into next week: both challenges (3 and 7 days long) have just begun.
		DateTime lNow = DateTime.UtcNow;
		Server.Current.ClockOffset = lNow.Date.AddDays(7 - ((int)lNow.DayOfWeek + 6) % 7).AddHours(1) - lNow;
		ChallengeManager.Instance.RequestEventChallenges();
		EngineLoop.StepSeconds(2.0f);
		lScene.Ui.EndGameCompleteRestartMainMenuNoFade();
		Assert.False(lBadge.gameObject.activeSelf);

		Server.Current.ClockOffset += TimeSpan.FromDays(4);
		lScene.Ui.EndGameCompleteRestartMainMenuNoFade();

		SocialWorld.NoExceptions();
		Assert.True(lBadge.gameObject.activeSelf);
		Assert.Equal("1", lCount.text);
	}

	[Fact]
	public void FriendsScoreChallengeBeatenInARunIsChasedPaysAGemIsCompletedAndGloatedOver()
	{
		RunScene lScene = MatchScene.Create();
		SocialWorld.LogIn();
		ChallengeRewardScreen lRewards = RewardPanel();
		FriendChallenge lSent = new FriendChallenge { ChallengeId = 5, LeaderboardType = "score", Result = 10, State = "open" };
		lSent.Challenger.DisplayName = "ann";
		Server.Current.FriendChallenges.Add(new Server.StoredFriendChallenge { Recipient = SocialWorld.Me, Challenge = lSent });
		EngineLoop.StepSeconds(2.0f);
		User.Instance.SetSetting("Currency_Gems", 0);
		System.Collections.Generic.List<FriendChallenge> lOpen = null;
		ChallengeManager.Instance.RequestFriendChallenges(l => lOpen = l);
		EngineLoop.Step(2);

		ChallengeManager.Instance.AttemptFriendChallenge(lOpen[0]);
		lScene.StartRun();
		ChallengeManager.Instance.m_CanShowRewards = true;
		EngineLoop.Step(2);
		Assert.Equal("ann", lScene.Hud._friendChaser.DisplayableFriendChase.name);
		EngineLoop.StepSeconds(2.0f);
		lScene.Ui.SetupEndGameFlow();
		EngineLoop.Step(3);
		Message.Instance.OnTickPressed();
		EngineLoop.Step();

		SocialWorld.NoExceptions();
		Assert.Equal(1, SocialWorld.Balance("Currency_Gems"));
		Assert.Equal("complete", lSent.State);
		ChallengeRewardTile lBeaten = lRewards.GetComponentsInChildren<ChallengeRewardTile>()[0];
		lBeaten.m_ShareButton.SendMessage("OnClick");
		Assert.Equal("Challenge Friend Victory Gloat ann", Facebook.Unity.FB.Shares[0].Value);
		Assert.False(lBeaten.m_ShareButton.gameObject.activeSelf);
		lRewards.m_ClaimButton.SendMessage("OnClick");
		Assert.Null(ChallengeManager.Instance.ActiveFriendChallenge);
	}

	[Fact]
	public void OnlyABetterResultIsKeptAsTheBestUntilThePlayerLogsOutOfFacebook()
	{
		MatchScene.Create();
		SocialWorld.LogIn();
		EngineLoop.StepSeconds(2.0f);
		FuzznetChallengeBasic lChallenge = ChallengeManager.Instance.GetEventChallengeByID(1);
		ChallengeManager.Instance.SubmitEntryToChallengeLeaderboard(lChallenge, 30);
		ChallengeManager.Instance.SubmitEntryToChallengeLeaderboard(lChallenge, 20);
		EngineLoop.Step(2);
		Assert.Equal(30, SocialWorld.Balance("Challenge_Best_1"));
		Assert.Equal(30, Server.Current.Boards["Challenge_1"][SocialWorld.Me]);

		SocialWorld.Add<SettingsScreen>("Settings").SettingsFacebookCallback();
		EngineLoop.Step(3);
		ChallengeManager.Instance.SubmitEntryToChallengeLeaderboard(lChallenge, 20);

		SocialWorld.NoExceptions();
		Assert.False(FacebookLoginManager.Singleton.IsLoggedIn());
		Assert.Equal(20, SocialWorld.Balance("Challenge_Best_1"));
	}
}
