using Facebook.Unity;
using FuzzNetClient.FuzzServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Score boards against the server stand-in: the run's score submitted at its end and read back
/// on the friends page, the rank brackets, and collecting a friend's runs.
/// </summary>
public class LeaderboardTests
{
	public LeaderboardTests()
	{
		SocialWorld.Boot();
		SocialWorld.LogIn();
	}

	/// <summary>
	/// A Facebook friend of the player who plays the game, with a best score on the board.
	/// </summary>
	internal static Server.Player Friend(string pName, int pBest)
	{
		Server.Player lFriend = SocialWorld.Player(pName);
		lFriend.FacebookId = "fb-" + pName;
		FB.AddFriend(FB.k_LocalUserId, lFriend.FacebookId);
		Server.Current.Boards["Distance"] = Server.Current.Boards.ContainsKey("Distance") ? Server.Current.Boards["Distance"] : new System.Collections.Generic.Dictionary<string, int>();
		Server.Current.Boards["Distance"][pName] = pBest;
		return lFriend;
	}

	/// <summary>
	/// A run from the main menu's Play to its crash, and its end flow to the score page, which
	/// submits its score.
	/// </summary>
	private static int Run()
	{
		int lScore = EventChallengeTests.RunToTheRewards();
		BootTests.StepUntil(() => UIScreenBase.TopScreen is ScoreEndFlow);
		EngineLoop.Step(3);
		return lScore;
	}

	[Fact]
	public void RunsScoreIsSubmittedToTheFriendsBoard()
	{
		int lScore = Run();

		SocialWorld.NoExceptions();
		Assert.Equal(lScore, Server.Current.Boards["Distance"][SocialWorld.Me]);
	}

	[Fact]
	public void MenusFriendsTabJoinsTheServersBoardWithThePlatformsOnceBothAnswer()
	{
		Friend("ann", 500);
		FFAchievementManager.Instance.m_Leaderboards = new[] { new FFAchievementManager.FLeaderboard { m_Type = FuzzNetClient.HugoTrollRace2.LeaderboardOverride.LeaderboardType.Distance, m_ID = "best" } };
		FuzzNetClient.Leaderboards.Standard.LeaderboardEntry[] lEntries = null;

		LeaderboardHelper.AggregateLeaderboardsForType(LeaderboardHelper.LeaderboardScope.Friends, FuzzNetClient.HugoTrollRace2.LeaderboardOverride.LeaderboardType.Distance, (e, t) => lEntries = e, 20);
		Assert.Null(lEntries);
		EngineLoop.Step(3);

		SocialWorld.NoExceptions();
		Assert.Equal(new[] { "ann" }, System.Array.ConvertAll(lEntries, e => e.User.DisplayName));
	}

	[Fact]
	public void NewRankIsToldOnlyForARunThatClimbsABracketOfTheLastBest()
	{
		Server.Current.RankBrackets["Distance"] = new[] { 0, 100, 400 };
		int lScore = Run();
		Assert.InRange(lScore, 1, 89);

		Assert.False(LeaderboardHelper.IsNewRank(lScore + 10));
		Assert.True(LeaderboardHelper.IsNewRank(150));
		Assert.Equal(100 - lScore, LeaderboardHelper.GetScoreToNextRank(lScore));
		Assert.Equal(-1, LeaderboardHelper.GetScoreToNextRank(1200));
	}

	[Fact]
	public void RunOfAPlayerSignedInToPlayGamesIsReportedToItsBoardAndAchievement()
	{
		FFAchievementManager lPlay = FFAchievementManager.Instance;
		lPlay.m_Achievements = new[] { new FFAchievementManager.FAchievement { m_Type = FFAchievement.JalraniaReturns_Rank1, m_ID = "runs", m_Count = 10 } };
		lPlay.m_Leaderboards = new[] { new FFAchievementManager.FLeaderboard { m_Type = FuzzNetClient.HugoTrollRace2.LeaderboardOverride.LeaderboardType.Distance, m_ID = "best" } };
		Assert.True(lPlay.SignIn(null));

		int lScore = Run();

		SocialWorld.NoExceptions();
		Assert.Equal(new[] { "ReportScore best " + lScore, "ReportProgress runs 10" }, Social.Reported.ToArray());
	}
}

/// <summary>
/// The friends page of the program's main menu: the friends' boards on UI's tabs, and the page of
/// their runs since the player last collected, collected for coins, and a poke; back to the menu.
/// </summary>
public class FriendsPageTests
{
	[Fact]
	public void FriendsButtonListsTheFriendsOnTheTabsAndTheirRunsAreCollectedAndPoked()
	{
		SocialWorld.Boot();
		SocialWorld.LogIn();
		LeaderboardTests.Friend("ann", 500);
		LeaderboardTests.Friend("bob", 5);
		Server.Current.Boards["Distance"][SocialWorld.Me] = 50;
		Server.Current.GetPlayer(SocialWorld.Me).FriendRuns["ann"] = 3;
		User.Instance.SetSetting("Currency_Coins", 0);

		SocialWorld.Click("Button Friends");
		UIScene.Click(UI.Instance.GetPanel("Leaderboards").transform.Find("FriendsTabDistance").GetComponent<UIButton>());
		EngineLoop.Step(4);
		Assert.Equal(new[] { "ann", FB.k_LocalUserId, "bob" }, System.Array.ConvertAll(UI.Instance.m_FriendsGrid.GetComponentsInChildren<LeaderboardTile>(), r => ((UILabel)SocialWorld.Get(r, "m_LabelName")).text));
		RunCountLeaderboardTile lAnn = UI.Instance.GetPanel("Leaderboards").GetComponentInChildren<RunCountLeaderboardTile>();
		Assert.Equal("3", ((UILabel)SocialWorld.Get(lAnn, "m_LabelRuns")).text);
		UIScene.Click((UIButton)SocialWorld.Get(lAnn, "m_CollectButton"));
		UIScene.Click((UIButton)SocialWorld.Get(lAnn, "m_PokeButton"));
		EngineLoop.Step(2);

		SocialWorld.NoExceptions();
		Assert.Equal(250, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal("0", ((UILabel)SocialWorld.Get(lAnn, "m_LabelRuns")).text);
		Assert.False(Server.Current.GetPlayer(SocialWorld.Me).FriendRuns.ContainsKey("ann"));
		Assert.Contains(SocialWorld.Me, Server.Current.GetPlayer("ann").PokedBy);

		UIScene.Click(UI.Instance.GetPanel("Leaderboards").transform.Find("Back").GetComponent<UIButton>());
		Assert.False(UI.Instance.GetPanel("Leaderboards").gameObject.activeSelf);
		Assert.True(UISingletonScreen<MainMenuScreen>.Instance.IsScreenActive);
	}
}
