using FuzzNetClient.FuzzServer;
using FuzzNetClient.Matchmaking.Matchmaking;
using FuzzNetClient.Matchmaking.Tournament;
using UnityEngine;
using Xunit;

/// <summary>
/// Tournaments against the server stand-in, which fills them with its bots: joined from the tier
/// card, the first round played and won, the next round drawn and started.
/// </summary>
public class TournamentTests
{
	private readonly TournamentOverviewScreen m_Overview;

	public TournamentTests()
	{
		MatchScene.Create();
		foreach (MatchmakingConfig lConfig in Server.Current.TournamentConfigs.Configs)
		{
			lConfig.Extras["MatchDuration"] = 3L;
		}
		TournamentManager.Instance.FetchConfigs(null);
		MatchScene.MatchmakingScreen();
		MatchScene.ResultScreen<End1v1Result>();
		m_Overview = SocialWorld.Add<TournamentOverviewScreen>("TournamentOverview", s => SocialWorld.Set(s, "m_MatchLabels", new[] { new GameObject("Match").AddComponent<UILabel>() }));
		User.Instance.SetSetting("Currency_Gems", 20);
		EngineLoop.Step(2);
	}

	[Fact]
	public void TournamentJoinedFromTheCardHasItsFirstRoundWonAndTheNextStarted()
	{
		MatchScene.StoreReplay("Tournament", 1);
		OneVsOneConfigTile lCard = SocialWorld.Add<OneVsOneConfigTile>("TournamentCard");
		lCard.Init((OneVsOneConfig)TournamentManager.Instance.Configs[0], GameController.GameType.Tournament);

		lCard.Callback_Click();
		EngineLoop.StepSeconds(1.0f);
		Assert.True(m_Overview.IsScreenActive);
		Server.Tournament lTournament = Server.Current.Tournaments[0];
		Assert.Equal(8, lTournament.Data.Players.Length);

		MatchScene.WaitForKickOff();
		Assert.Equal(15, SocialWorld.Balance("Currency_Gems"));
		Assert.True(MatchManager.Instance.ActiveOneOnOne.mOpponent.PlayerData.IsBot);
		MatchScene.PlayOut(2);

		SocialWorld.NoExceptions();
		Assert.Equal(SocialWorld.Me, lTournament.Data.Brackets[0].Matches[0].Winner);
		Assert.Contains(lTournament.Data.Brackets[1].Matches, m => m.UserA == SocialWorld.Me || m.UserB == SocialWorld.Me);
		Assert.True(TournamentManager.Instance.ActiveTournament.CurrentBracket >= 1);
	}
}
