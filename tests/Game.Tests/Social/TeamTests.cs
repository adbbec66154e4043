using System.Collections.Generic;
using FuzzNetClient.FuzzServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Teams against the server stand-in: joining an open team from the join page and reading its
/// board on the team page, creating a team, the captain's decisions, leaving.
/// </summary>
public class TeamTests
{
	public TeamTests()
	{
		SocialWorld.Start();
		SocialWorld.Add<FacebookLoginManager>("Facebook");
		SocialWorld.Add<TeamManager>("TeamManager");
		SocialWorld.Add<TeamTutorialScreen>("TeamTutorial");
		SocialWorld.Add<ScoreContribPopupController>("ScoreContrib");
		EngineLoop.Step(3);
	}

	/// <summary>
	/// Another player's open team on the server.
	/// </summary>
	private static Server.Team OpenTeam(string pName, string pCaptain, int pGoals)
	{
		SocialWorld.Player(pCaptain, pGoals);
		Server.Team lTeam = new Server.Team { Uid = pName.ToLowerInvariant(), Name = pName, Captain = pCaptain };
		lTeam.Members.Add(pCaptain);
		Server.Current.Teams[lTeam.Uid] = lTeam;
		Server.Current.GetPlayer(pCaptain).TeamUid = lTeam.Uid;
		return lTeam;
	}

	[Fact]
	public void OpenTeamIsJoinedFromTheJoinPageAndItsBoardShownOnTheTeamPage()
	{
		OpenTeam("Rovers", "cap", 600);
		TeamJoinPage lJoinPage = SocialWorld.Add<TeamJoinPage>("JoinPage", p => SocialWorld.Set(p, "m_JoinablePrefab", SocialWorld.Prefab<JoinableTeam>("Joinable")));
		EngineLoop.Step(5);

		JoinableTeam lRow = lJoinPage.GetComponentInChildren<JoinableTeam>();
		Assert.Equal("Rovers", lRow.teamData.name);
		lRow.OnRequestJoinClicked();
		EngineLoop.Step(5);

		Assert.Equal("Rovers", TeamManager.Instance.getTeamName());
		TeamManagementPage lTeamPage = SocialWorld.Add<TeamManagementPage>("TeamPage");
		EngineLoop.Step(5);
		Assert.Equal("600", ((UILabel)SocialWorld.Get(lTeamPage, "m_TeamScoreLabel")).text);
		Assert.Equal("1", ((UILabel)SocialWorld.Get(lTeamPage, "m_TeamRankLabel")).text);
		Assert.Equal(TeamManager.GetLeagueName(5), ((UILabel)SocialWorld.Get(lTeamPage, "m_TeamLeagueLabel")).text);
		SocialWorld.NoErrors();
	}
}
