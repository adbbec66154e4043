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

	/// <summary>
	/// A board of the end screen's scroll view with its three rows.
	/// </summary>
	private static T[] Board<T>(string pName, Transform pGrid) where T : Component
	{
		GameObject lBoard = new GameObject(pName);
		lBoard.transform.SetParent(pGrid, false);
		T[] lRows = new T[3];
		for (int i = 0; i < lRows.Length; i++)
		{
			GameObject lRow = new GameObject("Row" + i);
			lRow.transform.SetParent(lBoard.transform, false);
			lRows[i] = SocialWorld.Add<T>(lRow);
		}
		return lRows;
	}

	private static string Text(object pRow, string pLabel)
	{
		return ((UILabel)SocialWorld.Get(pRow, pLabel)).text;
	}

	[Fact]
	public void RunsEndShowsThePlayersLeagueThenTheTeamsUpToTheirOwn()
	{
		SocialWorld.Start();
		SocialWorld.Add<FacebookLoginManager>("Facebook");
		SocialWorld.Add<TeamManager>("TeamManager");
		EngineLoop.Step(3);
		SocialWorld.Player("ann", 600);
		SocialWorld.Player("bob", 30);
		Team("Rovers", "ann");
		Team("United", "bob");
		Team("Wanderers", SocialWorld.Me);
		TeamManager.Instance.FetchTeamFromServer(null);
		EngineLoop.Step(3);

		GameObject lGrid = new GameObject("Grid");
		lGrid.transform.SetParent(SocialWorld.Panel("Boards", SocialWorld.Root).transform, false);
		EventPlayerEntry[] lPlayers = Board<EventPlayerEntry>("PlayerScore", lGrid.transform);
		TeamLeaderboardTile[] lTeams = Board<TeamLeaderboardTile>("TeamScore", lGrid.transform);
		GameObject lLeft = new GameObject("Left", typeof(UIButton), typeof(UISprite));
		EndScreenLeaderboardController lBoards = SocialWorld.Add<EndScreenLeaderboardController>("Leaderboards", b =>
		{
			SocialWorld.Set(b, "m_GridComponent", lGrid.AddComponent<UIGrid>());
			SocialWorld.Set(b, "m_CenterComponent", lGrid.AddComponent<UICenterOnChild>());
			SocialWorld.Set(b, "m_TeamEntriesRoot", lGrid.transform.Find("TeamScore").gameObject);
			SocialWorld.Set(b, "m_PlayerTiles", lPlayers);
			SocialWorld.Set(b, "m_TeamTiles", lTeams);
			SocialWorld.Set(b, "p_ButtonLeft", lLeft);
			SocialWorld.Set(b, "p_ButtonRight", new GameObject("Right", typeof(UIButton), typeof(UISprite)));
		});
		Array.ForEach(lTeams, t => SocialWorld.Set(t, "m_HighlightColour", Color.yellow));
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
		lBoards.ChangeBoardRight();
		EngineLoop.Step(3);
		Assert.Equal(new[] { "United", "Wanderers" }, new[] { Text(lTeams[0], "m_TeamName"), Text(lTeams[1], "m_TeamName") });
		Assert.Equal("3.", Text(lTeams[1], "m_Position"));
		Assert.Equal(Color.yellow, ((UISprite)SocialWorld.Get(lTeams[1], "m_Border")).color);
		Assert.NotEqual(Color.yellow, ((UISprite)SocialWorld.Get(lTeams[0], "m_Border")).color);
		Assert.False(lTeams[2].gameObject.activeSelf);
		Assert.True(((UILabel)SocialWorld.Get(lBoards, "m_TeamLeagueLabel")).gameObject.activeSelf);
		SocialWorld.NoErrors();
	}
}
