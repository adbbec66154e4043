using FuzzNetClient.FuzzServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Tournaments from the program's main menu against the server stand-in, which fills them with its
/// bots: joined from the tier card, the first round played and won, the next round drawn and started.
/// </summary>
public class TournamentTests
{
	[Fact]
	public void TournamentJoinedFromTheCardHasItsFirstRoundWonAndTheNextStarted()
	{
		MatchScene.Start();
		User.Instance.SetSetting("Currency_Gems", 20);
		MatchScene.StoreReplay("Tournament", 1);

		MatchScene.Enter(MatchScene.Card("Tournament"));
		EngineLoop.StepSeconds(1.0f);
		Assert.True(TournamentOverviewScreen.Instance.IsScreenActive);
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
		Assert.Contains("[" + TournamentManager.Instance.GetPlayer(SocialWorld.Me).PlayerData.Name + "]", ((UILabel[])SocialWorld.Get(TournamentOverviewScreen.Instance, "m_MatchLabels"))[0].text);
	}
}
