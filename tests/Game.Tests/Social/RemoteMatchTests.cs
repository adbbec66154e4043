using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.FuzzServer;
using UnityEngine;
using Xunit;
using Channel = FuzzNetClient.RealtimeChannel.RealtimeChannel.RealtimeChannel;

/// <summary>
/// 1v1 matches, entered from the program's main menu, against another player whom the server's
/// matchmaking pairs with the player: the seed agreed and the scores and states kept in step over
/// the match's realtime channel, whose other end the test plays.
/// </summary>
public class RemoteMatchTests
{
	private readonly List<FuzzNetClientSerialisable> m_Received = new List<FuzzNetClientSerialisable>();
	private Channel m_Rival;

	public RemoteMatchTests()
	{
		MatchScene.Start();
	}

	/// <summary>
	/// "rival" waits in the Rookie queue; the player searches and is paired with it (rival is the
	/// primary player, who proposes the seed), and rival joins the match's channel.
	/// </summary>
	private void Paired()
	{
		SocialWorld.Player("rival").FacebookId = "fb-rival";
		Server.Current.Queues["Rookie"] = new List<KeyValuePair<string, Dictionary<string, object>>> { new KeyValuePair<string, Dictionary<string, object>>("rival", new Dictionary<string, object>()) };
		MatchScene.Enter(MatchScene.Card("Rookie"));
		BootTests.StepUntil(() => MatchManager.Instance.CurrentState == MatchManager.State.Preparing, 1f);
		m_Rival = Server.Current.Connect(MatchManager.Instance.ActiveOneOnOne.RealtimeChannel.Info.ChannelIdentifier, "rival");
		m_Rival.SetMessageCallback(m => m_Received.Add(m.Message));
		EngineLoop.Step(2);
	}

	private void RivalSends(FuzzNetClientSerialisable pMessage)
	{
		m_Rival.SendData(pMessage);
		EngineLoop.Step(2);
	}

	[Fact]
	public void PairedPlayersAgreeTheSeedAndPlayTheMatchOutInStep()
	{
		Paired();
		OneOnOneData lMatch = MatchManager.Instance.ActiveOneOnOne;
		Assert.IsType<OneOnOneRemotePlayer>(lMatch.mOpponent);
		Assert.Equal("rival", lMatch.mOpponent.PlayerData.Name);
		Assert.Equal("fb-rival", lMatch.mOpponent.PlayerData.FacebookIdentifier);
		// Without a Facebook session the picture is asked of the public address, which cannot be
		// reached here: the default picture stays.
		Assert.Same(MatchManager.Instance.defaultProfile, lMatch.mOpponent.PlayerData.ProfileImage);

		RivalSends(new OneOnOneData.SeedAgreementMessage { Seed = 4321, RequireConfirmation = true });
		RivalSends(new OneOnOneData.SeedAgreementMessage { Seed = 99, RequireConfirmation = true });
		Assert.Equal(4321, lMatch.MatchSeed);
		OneOnOneData.SeedAgreementMessage lReply = Assert.IsType<OneOnOneData.SeedAgreementMessage>(Assert.Single(m_Received));
		Assert.Equal(4321, lReply.Seed);
		Assert.False(lReply.RequireConfirmation);

		MatchScene.WaitForKickOff();
		Assert.Equal(900, SocialWorld.Balance("Currency_Coins"));
		// A score before the rival runs is not taken.
		RivalSends(new OneOnOneData.SyncScoreMessage { Score = 5 });
		Assert.Equal(0, lMatch.mOpponent.Score);
		RivalSends(new OneOnOneData.SetStateMessage { StateString = "Running" });
		RivalSends(new OneOnOneData.SyncScoreMessage { Score = 1 });
		Assert.Equal(1, lMatch.mOpponent.Score);
		// The rival finishes first; the player's run plays out to the end of the match.
		RivalSends(new OneOnOneData.SetStateMessage { StateString = "Completed" });
		MatchScene.PlayOut(2);
		EngineLoop.StepSeconds(5.0f);

		SocialWorld.NoExceptions();
		Assert.Contains(m_Received, m => m is OneOnOneData.SyncScoreMessage && ((OneOnOneData.SyncScoreMessage)m).Score == 2);
		Assert.Contains(m_Received, m => m is OneOnOneData.SetStateMessage && ((OneOnOneData.SetStateMessage)m).StateString == "Running");
		Assert.True(End1v1Result.Instance.IsScreenActive);
		Assert.Equal(1100, SocialWorld.Balance("Currency_Coins"));
	}

	[Fact]
	public void PlayerWhoFinishesFirstWaitsForTheRivalsLastGoals()
	{
		Paired();
		RivalSends(new OneOnOneData.SeedAgreementMessage { Seed = 4321, RequireConfirmation = true });
		MatchScene.WaitForKickOff();
		RivalSends(new OneOnOneData.SetStateMessage { StateString = "Running" });
		GamePoints.AddPoints(10);
		BootTests.StepUntil(() => End1v1Result.Instance.IsScreenActive);

		RivalSends(new OneOnOneData.SyncScoreMessage { Score = 3 });
		RivalSends(new OneOnOneData.SetStateMessage { StateString = "Completed" });
		EngineLoop.StepSeconds(5.0f);

		SocialWorld.NoExceptions();
		Assert.Equal(1, SocialWorld.Balance("_1v1Cat_Rookie_Single_Loser"));
		Assert.Equal(900, SocialWorld.Balance("Currency_Coins"));
	}

	[Fact]
	public void OpponentsFacebookPictureIsShownToASignedInPlayer()
	{
		SocialWorld.LogIn();
		Paired();

		PlayerData lOpponent = MatchManager.Instance.ActiveOneOnOne.mOpponent.PlayerData;
		Assert.NotNull(lOpponent.ProfileImage);
		Assert.NotSame(MatchManager.Instance.defaultProfile, lOpponent.ProfileImage);
	}

	[Fact]
	public void PairingWhoseSeedNeverComesFallsBackToABot()
	{
		Paired();
		EngineLoop.StepSeconds(6.0f);

		SocialWorld.NoExceptions();
		Assert.IsNotType<OneOnOneRemotePlayer>(MatchManager.Instance.ActiveOneOnOne.mOpponent);
		MatchScene.WaitForKickOff();
		Assert.Equal(900, SocialWorld.Balance("Currency_Coins"));
	}

	[Fact]
	public void MatchWhoseChannelBreaksDownIsForfeitedAndToldSo()
	{
		Paired();
		RivalSends(new OneOnOneData.SeedAgreementMessage { Seed = 4321, RequireConfirmation = true });
		MatchScene.WaitForKickOff();
		OneOnOneData lMatch = MatchManager.Instance.ActiveOneOnOne;

		Server.Current.Disconnect(lMatch.RealtimeChannel);
		EngineLoop.StepSeconds(2.0f);

		SocialWorld.NoExceptions();
		Assert.True(End1v1Result.Instance.IsScreenActive);
		Assert.Equal(OneOnOnePlayerBase.PlayerState.Abandoned, lMatch.mPlayer.State);
		Assert.Equal(LocalisationManager.Instance.GetLocalisation(LocalisationEnum._1v1_ConnectionForfeit), SocialWorld.DialogText);
		Assert.Equal(900, SocialWorld.Balance("Currency_Coins"));
		Assert.Null(Server.Current.Replays.Find(r => r.Owner == SocialWorld.Me));
	}

	[Fact]
	public void SearchDuringMaintenanceShowsTheNoticeAndBackClosesBoth()
	{
		Server.Current.Maintenance = true;
		MatchScene.Enter(MatchScene.Card("Rookie"));
		EngineLoop.Step(2);
		Assert.True(Message.Instance.IsScreenActive);
		Assert.Equal(LocalisationManager.Instance.GetLocalisation("MatchMaintenance_Message"), SocialWorld.DialogText);

		// Back on a simple message is its tick: the notice's callback closes the search.
		GameController.Instance.BackButtonFN();
		EngineLoop.Step();

		SocialWorld.NoExceptions();
		Assert.False(Message.Instance.IsScreenActive);
		Assert.False(OneVsOneMatchmakingScreen.Instance.IsScreenActive);
		Assert.Null(MatchManager.Instance.ActiveOneOnOne);
		Assert.Equal(1000, SocialWorld.Balance("Currency_Coins"));
	}
}
