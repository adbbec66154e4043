using System.Collections.Generic;
using FuzzNetClient.FuzzServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The event boards of the players' page: goals or trophies, of the player's country or of the
/// world, each row under the divider of its league, the player's own row drawn as such.
/// </summary>
public class EventBoardTests
{
	private readonly PlayerEventLeaderboard m_Goals;
	private readonly OneVsOneLeaderboard m_Trophies;
	private readonly PlayerLBPageScoreSwitcher m_Page;
	private readonly UIPanel m_Boards;

	public EventBoardTests()
	{
		SocialWorld.Boot();
		string lCountry = TeamManager.Instance.PlayerCountryCode;
		SocialWorld.Player("ann", 600, 50).Region = lCountry;
		SocialWorld.Player("bob", 30, 700).Region = lCountry;
		SocialWorld.Player("cid", 2500, 0).Region = "elsewhere";
		m_Boards = UI.Instance.GetPanel("EventLeaderboards");
		m_Goals = m_Boards.GetComponentInChildren<PlayerEventLeaderboard>(true);
		m_Trophies = m_Boards.GetComponentInChildren<OneVsOneLeaderboard>(true);
		m_Page = m_Boards.GetComponentInChildren<PlayerLBPageScoreSwitcher>(true);
	}

	/// <summary>
	/// The board's rows as the names the board gives them: "league 0" for a divider, "league
	/// position name" for an entry.
	/// </summary>
	private static string[] Rows(MonoBehaviour pBoard)
	{
		List<string> lRows = new List<string>();
		foreach (Transform lRow in ((Component)SocialWorld.Get(pBoard, "m_EntriesGrid")).transform)
		{
			lRows.Add(lRow.name);
		}
		return lRows.ToArray();
	}

	/// <summary>
	/// Clicks the players page's button of the name (goals or trophies, country or world).
	/// </summary>
	private void Choose(string pButton)
	{
		UIScene.Click(m_Page.transform.Find(pButton).GetComponent<UIButton>());
		EngineLoop.Step(3);
	}

	/// <summary>
	/// The player's own row comes last: a player who has not signed in has no name.
	/// </summary>
	[Fact]
	public void PlayersPageShowsTheCountrysGoalsThenTrophiesThenTheWorlds()
	{
		SocialWorld.Click("Button Leaderboards");
		Assert.Equal(new[] { "3 0", "3 1 ann", "6 0", "6 2 bob", "6 3 " }, Rows(m_Goals));

		Choose("OnTrophiesSelected");
		Assert.Equal(new[] { "3 0", "3 1 bob", "6 0", "6 2 ann", "6 3 " }, Rows(m_Trophies));

		Choose("OnGlobalSelected");
		Choose("OnGoalsSelected");
		SocialWorld.NoExceptions();
		Assert.Equal(new[] { "1 0", "1 1 cid", "3 0", "3 2 ann", "6 0", "6 3 bob", "6 4 " }, Rows(m_Goals));
	}

	[Fact]
	public void ScopeChosenWhileTheBoardIsFetchedShowsOnlyThatScope()
	{
		UIScene.Click(UISingletonScreen<MainMenuScreen>.Instance.transform.Find("InnerMainMenu/Button Leaderboards").GetComponent<UIButton>());
		Choose("OnGlobalSelected");
		Assert.Equal("1 1 cid", Rows(m_Goals)[1]);

		Choose("OnLocalSelected");
		Assert.Equal("3 1 ann", Rows(m_Goals)[1]);
	}

	[Fact]
	public void TeamsAndFriendsBoardsShowThePlayersTeamAndFriendsOnceSignedIn()
	{
		foreach (string lName in new[] { "Rovers", "Wanderers" })
		{
			Server.Team lTeam = new Server.Team { Uid = lName.ToLowerInvariant(), Name = lName, Captain = lName == "Rovers" ? "ann" : SocialWorld.Me };
			lTeam.Members.Add(lTeam.Captain);
			Server.Current.Teams[lTeam.Uid] = lTeam;
			Server.Current.GetPlayer(lTeam.Captain).TeamUid = lTeam.Uid;
		}
		foreach (string lName in new[] { "ann", "cid" })
		{
			Server.Current.GetPlayer(lName).FacebookId = "fb-" + lName;
			Facebook.Unity.FB.AddFriend(Facebook.Unity.FB.k_LocalUserId, "fb-" + lName);
		}
		TeamManager.Instance.FetchTeamFromServer(null);
		SocialWorld.Click("Button Leaderboards");
		FriendEventLeaderboard lFriends = m_Boards.GetComponentInChildren<FriendEventLeaderboard>();
		Assert.Equal(new[] { "5 0", "5 1 Rovers", "6 0", "6 2 Wanderers" }, Rows(m_Boards.GetComponentInChildren<TeamEventLeaderboard>()));
		Assert.Empty(Rows(lFriends));

		SocialWorld.LogIn();
		m_Boards.gameObject.SetActive(false);
		SocialWorld.Click("Button Leaderboards");

		SocialWorld.NoExceptions();
		Assert.Equal(new[] { "1 0", "1 1 cid", "3 0", "3 2 ann", "6 0", "6 3 " + Facebook.Unity.FB.k_LocalUserId }, Rows(lFriends));
	}
}

/// <summary>
/// A league's card of the team event: its reward, its top score, and the team's place in it.
/// </summary>
public class EventLeagueCardTests
{
	[Fact]
	public void TeamInTheLeagueIsDrawnAtItsScoreAndTheLeaguesRewardsShownInTurn()
	{
		SocialWorld.Boot();
		SocialWorld.Click("Button Leaderboards");
		// The event's overview shows while the players' page is not shown.
		UI.Instance.GetPanel("EventLeaderboards").GetComponentInChildren<PlayerLBPageScoreSwitcher>().gameObject.SetActive(false);
		EventInfoLeague lCard = UI.Instance.GetPanel("EventLeaderboards").GetComponentInChildren<EventInfoLeague>();
		FuzzNetClient.Welrovio.FacebookClan.TeamLeaderboardEntry lTeam = new FuzzNetClient.Welrovio.FacebookClan.TeamLeaderboardEntry { bracket = 2, score = 250 };

		lCard.SetActive(lTeam, new FuzzNetClient.Welrovio.FacebookClan.LeaderboardBracket { index = 2, lower = 100, upper = 300 }, 2, "{\"Coin\": 300, \"Gem\": 5}");

		Assert.Equal("300", ((UILabel)SocialWorld.Get(lCard, "m_BracketLabel")).text);
		Assert.Equal("250", ((UILabel)SocialWorld.Get(lCard, "m_UserScoreLabel")).text);
		Assert.Equal(0.75f, ((UISprite)SocialWorld.Get(lCard, "m_UserFillSprite")).fillAmount, 3);
		Assert.Equal(TeamManager.GetLeagueName(2), ((UILabel)SocialWorld.Get(lCard, "m_LeagueLabel")).text);
		EventInfoReward lReward = (EventInfoReward)SocialWorld.Get(lCard, "m_RewardContainer");
		UILabel lAmount = (UILabel)SocialWorld.Get(lReward, "m_AmountLabel");
		Assert.True(((GameObject)SocialWorld.Get(lReward, "m_AwardedContainer")).activeSelf);
		Assert.Equal("x300", lAmount.text);
		EngineLoop.StepSeconds(2.0f);
		SocialWorld.NoExceptions();
		Assert.Equal("x5", lAmount.text);
	}
}
