using System;
using FuzzNetClient.FuzzServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The boards at the end of a run: the player's league, then (for a player in a team) the team's,
/// each showing the rows of that league up to the player's own.
/// </summary>
public class EndScreenBoardTests
{
	private static void Team(string pName, string pCaptain)
	{
		Server.Team lTeam = new Server.Team { Uid = pName.ToLowerInvariant(), Name = pName, Captain = pCaptain };
		lTeam.Members.Add(pCaptain);
		Server.Current.Teams[lTeam.Uid] = lTeam;
		Server.Current.GetPlayer(pCaptain).TeamUid = lTeam.Uid;
	}

	private static string Text(object pRow, string pLabel)
	{
		return ((UILabel)SocialWorld.Get(pRow, pLabel)).text;
	}

	[Fact]
	public void RunsEndShowsThePlayersLeagueThenTheTeamsUpToTheirOwn()
	{
		SocialWorld.Boot();
		SocialWorld.Player("ann", 600);
		SocialWorld.Player("bob", 30);
		Team("Rovers", "ann");
		Team("United", "bob");
		Team("Wanderers", SocialWorld.Me);
		TeamManager.Instance.FetchTeamFromServer(null);
		EngineLoop.Step(3);
		EndScreenLeaderboardController lBoards = ScoreEndFlow.Instance.GetComponentInChildren<EndScreenLeaderboardController>(true);
		EventPlayerEntry[] lPlayers = (EventPlayerEntry[])SocialWorld.Get(lBoards, "m_PlayerTiles");
		TeamLeaderboardTile[] lTeams = (TeamLeaderboardTile[])SocialWorld.Get(lBoards, "m_TeamTiles");
		GameObject lLeft = (GameObject)SocialWorld.Get(lBoards, "p_ButtonLeft");
		ScoreEndFlow.Instance.ShowMenu();
		EngineLoop.Step();

		// The run's score is in (ScoreEndFlow): the players' board, in the league of the player
		// (last, with bob, of the three).
		lBoards.Populate();
		EngineLoop.Step(3);
		Assert.False(lLeft.GetComponent<UIButton>().enabled);
		Assert.Equal("2", Text(lPlayers[0], "m_Position"));
		Assert.Equal("3", Text(lPlayers[1], "m_Position"));
		Assert.False(lPlayers[2].gameObject.activeSelf);
		Assert.Equal(TeamManager.GetLeagueName(6), Text(lBoards, "m_PlayerLeagueLabel"));

		// The teams' board: Rovers lead another league; United and the player's own team share it.
		UIScene.Click(((GameObject)SocialWorld.Get(lBoards, "p_ButtonRight")).GetComponent<UIButton>());
		EngineLoop.Step(3);
		Assert.Equal(new[] { "United", "Wanderers" }, new[] { Text(lTeams[0], "m_TeamName"), Text(lTeams[1], "m_TeamName") });
		Assert.Equal("3.", Text(lTeams[1], "m_Position"));
		Assert.Equal(Color.yellow, ((UISprite)SocialWorld.Get(lTeams[1], "m_Border")).color);
		Assert.NotEqual(Color.yellow, ((UISprite)SocialWorld.Get(lTeams[0], "m_Border")).color);
		Assert.False(lTeams[2].gameObject.activeSelf);
		Assert.True(((UILabel)SocialWorld.Get(lBoards, "m_TeamLeagueLabel")).gameObject.activeSelf);
		SocialWorld.NoExceptions();
	}
}
