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

	public EventBoardTests()
	{
		SocialWorld.Start();
		SocialWorld.Add<FacebookLoginManager>("Facebook");
		SocialWorld.Add<TeamManager>("TeamManager");
		// The trophy board reads the match tiers.
		GameObject lMatches = new GameObject("MatchManager");
		WelrovioMatchmakingUtils lUtils = SocialWorld.Add<WelrovioMatchmakingUtils>(lMatches);
		SocialWorld.Add<MatchManager>(lMatches, m => SocialWorld.Set(m, "m_Utils", lUtils));
		SocialWorld.Add<TournamentManager>(lMatches, t => SocialWorld.Set(t, "m_Utils", lUtils));
		EngineLoop.Step(3);
		string lCountry = TeamManager.Instance.PlayerCountryCode;
		SocialWorld.Player("ann", 600, 50).Region = lCountry;
		SocialWorld.Player("bob", 30, 700).Region = lCountry;
		SocialWorld.Player("cid", 2500, 0).Region = "elsewhere";

		GameObject lPage = new GameObject("PlayersPage");
		lPage.transform.SetParent(SocialWorld.Root, false);
		lPage.SetActive(false);
		m_Goals = Board<PlayerEventLeaderboard, BracketDivider, EventPlayerEntry>(lPage.transform);
		m_Trophies = Board<OneVsOneLeaderboard, TrophyBracketDivider, EventPlayerEntry>(lPage.transform);
		m_Trophies.gameObject.SetActive(false);
		m_Page = SocialWorld.Add<PlayerLBPageScoreSwitcher>(lPage, p =>
		{
			SocialWorld.Set(p, "m_PlayerBoard", m_Goals);
			SocialWorld.Set(p, "m_OneVsOneBoard", m_Trophies);
		});
	}

	/// <summary>
	/// A board with its row and divider prefabs; the player's own row is drawn from a prefab of
	/// its own (marked here by a sprite).
	/// </summary>
	private static T Board<T, TDivider, TEntry>(Transform pPage) where T : Component where TDivider : Component where TEntry : Component
	{
		GameObject lBoard = new GameObject(typeof(T).Name);
		lBoard.transform.SetParent(pPage, false);
		GameObject lYou = SocialWorld.Prefab<TEntry>("YouEntry");
		lYou.AddComponent<UISprite>();
		return SocialWorld.Add<T>(lBoard, b =>
		{
			SocialWorld.Set(b, "m_DividerPrefab", SocialWorld.Prefab<TDivider>("Divider"));
			SocialWorld.Set(b, "m_BoardEntryPrefab", SocialWorld.Prefab<TEntry>("Entry"));
			SocialWorld.Set(b, "m_BoardYouEntryPrefab", lYou);
		});
	}

	/// <summary>
	/// The board's rows as the names the board gives them: "league 0" for a divider, "league
	/// position name" for an entry ("you" for the player's own).
	/// </summary>
	private static string[] Rows(MonoBehaviour pBoard)
	{
		List<string> lRows = new List<string>();
		foreach (Transform lRow in ((Component)SocialWorld.Get(pBoard, "m_EntriesGrid")).transform)
		{
			string[] lName = lRow.name.Split(' ');
			lRows.Add(lRow.GetComponent<UISprite>() != null ? lName[0] + " " + lName[1] + " you" : lRow.name);
		}
		return lRows.ToArray();
	}

	[Fact]
	public void PlayersPageShowsTheCountrysGoalsThenTrophiesThenTheWorlds()
	{
		m_Page.gameObject.SetActive(true);
		EngineLoop.Step(3);
		Assert.Equal(new[] { "3 0", "3 1 ann", "6 0", "6 2 bob", "6 3 you" }, Rows(m_Goals));

		m_Page.OnTrophiesSelected();
		EngineLoop.Step(3);
		Assert.Equal(new[] { "3 0", "3 1 bob", "6 0", "6 2 ann", "6 3 you" }, Rows(m_Trophies));

		m_Page.OnGlobalSelected();
		m_Page.OnGoalsSelected();
		EngineLoop.Step(3);
		SocialWorld.NoErrors();
		Assert.Equal(new[] { "1 0", "1 1 cid", "3 0", "3 2 ann", "6 0", "6 3 bob", "6 4 you" }, Rows(m_Goals));
	}

	[Fact]
	public void ScopeChosenWhileTheBoardIsFetchedShowsOnlyThatScope()
	{
		m_Page.gameObject.SetActive(true);
		m_Page.OnGlobalSelected();
		EngineLoop.Step(3);
		Assert.Equal("1 1 cid", Rows(m_Goals)[1]);

		m_Page.OnLocalSelected();
		EngineLoop.Step(3);
		Assert.Equal("3 1 ann", Rows(m_Goals)[1]);
	}

	[Fact]
	public void TeamsBoardShowsThePlayersTeamInItsLeague()
	{
		foreach (string lName in new[] { "Rovers", "Wanderers" })
		{
			Server.Team lTeam = new Server.Team { Uid = lName.ToLowerInvariant(), Name = lName, Captain = lName == "Rovers" ? "ann" : SocialWorld.Me };
			lTeam.Members.Add(lTeam.Captain);
			Server.Current.Teams[lTeam.Uid] = lTeam;
			Server.Current.GetPlayer(lTeam.Captain).TeamUid = lTeam.Uid;
		}
		TeamManager.Instance.FetchTeamFromServer(null);
		EngineLoop.Step(3);

		TeamEventLeaderboard lBoard = Board<TeamEventLeaderboard, BracketDivider, EventTeamEntry>(SocialWorld.Root);
		EngineLoop.Step(3);

		SocialWorld.NoErrors();
		Assert.Equal(new[] { "5 0", "5 1 Rovers", "6 0", "6 2 you" }, Rows(lBoard));
	}

	[Fact]
	public void FriendsBoardListsTheFriendsWithThePlayerOnceSignedIn()
	{
		foreach (string lName in new[] { "ann", "cid" })
		{
			Server.Current.GetPlayer(lName).FacebookId = "fb-" + lName;
			Facebook.Unity.FB.AddFriend(Facebook.Unity.FB.k_LocalUserId, "fb-" + lName);
		}
		FriendEventLeaderboard lBoard = Board<FriendEventLeaderboard, BracketDivider, EventPlayerEntry>(SocialWorld.Root);
		EngineLoop.Step(3);
		Assert.Empty(Rows(lBoard));

		SocialWorld.LogIn();
		lBoard.gameObject.SetActive(false);
		lBoard.gameObject.SetActive(true);
		EngineLoop.Step(3);

		SocialWorld.NoErrors();
		Assert.Equal(new[] { "1 0", "1 1 cid", "3 0", "3 2 ann", "6 0", "6 3 you" }, Rows(lBoard));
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
		SocialWorld.Start();
		EventInfoLeague lCard = SocialWorld.Add<EventInfoLeague>("League");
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
		SocialWorld.NoErrors();
		Assert.Equal("x5", lAmount.text);
	}
}
