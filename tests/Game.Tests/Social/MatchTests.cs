using FuzzNetClient.FuzzServer;
using FuzzNetClient.Welrovio.BotReplay;
using UnityEngine;
using Xunit;

/// <summary>
/// 1v1 matches from the program's main menu against the server stand-in: found (a bot when no one
/// else is searching), seeded, played as a run, and settled with the entry fee, the prize and the
/// winning streak.
/// </summary>
public class MatchTests
{
	[Fact]
	public void MatchChosenFromTheMainMenuIsWonAndItsResultShownWithTheStreak()
	{
		MatchScene.Start();
		// The stored replay's 2 goals, at 0.5 s and 1.0 s, become the bot's score, so the player's
		// 3 goals below win.
		MatchScene.StoreReplay("Rookie", 2);
		OneVsOneConfigTile lCard = MatchScene.Card("Rookie");
		Assert.Equal(new[] { "Rookie", "Amateur", "Professional", "Champion", "Superstar", "Tournament" },
			System.Array.ConvertAll(OneVsOneMatchSelectionScreen.Instance.GetComponentsInChildren<OneVsOneConfigTile>(true), c => c.Category));

		MatchScene.Enter(lCard);
		Assert.True(OneVsOneMatchmakingScreen.Instance.IsScreenActive);
		// With no one else in the queue, stepping past the matchmaking timeout pairs the player
		// with a replay bot.
		EngineLoop.StepSeconds(HTR2GlobalConfig.Instance.OnevOneMatchmakeTimeout + 1.0f);
		Assert.IsType<OneOnOneReplayBot>(MatchManager.Instance.ActiveOneOnOne.mOpponent);
		// The 100-coin entry is still unpaid once the pairing is made; it is only taken by
		// kick-off (900 below).
		Assert.Equal(1000, SocialWorld.Balance("Currency_Coins"));
		MatchScene.WaitForKickOff();
		Assert.Equal(900, SocialWorld.Balance("Currency_Coins"));
		MatchScene.PlayOut(3);

		SocialWorld.NoExceptions();
		Assert.True(End1v1Result.Instance.IsScreenActive);
		// The win brings the 900 left after the entry up to 1100.
		Assert.Equal(1100, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal(1, SocialWorld.Balance("Currency_Trophies"));
		Assert.Equal(1, ((WinningStreak)SocialWorld.Get(End1v1Result.Instance, "m_WinStreak")).GetStreakProgress());
		BotReplay lUploaded = Server.Current.Replays.Find(r => r.Owner == SocialWorld.Me).Replay;
		// The player's uploaded replay holds one timestamp per goal scored.
		Assert.Equal(3, lUploaded.Timestamps.Length);

		// Back to the match selection over the main menu, for another match.
		UIScene.Click(End1v1Result.Instance.transform.Find("Button_SelectTournament").GetComponent<UIButton>());
		EngineLoop.StepSeconds(1.0f);
		Assert.Equal(GameController.State.MainMenu, GameController.Instance.state);
		Assert.Same(OneVsOneMatchSelectionScreen.Instance, UIScreenBase.TopScreen);
		SocialWorld.NoExceptions();
	}

	[Fact]
	public void AFullMatchOnTheSeedThatMetNoTargetOpensOnAGoalWhichThePlayerScores()
	{
		// Booted without MatchScene.Start, so the match keeps its configured length instead of 3
		// s.
		GameControllerTests.Boot();
		// The Rookie tier's seeds narrowed to the one whose track met no target in the match's 60 s.
		Server.Current.MatchConfigs.Configs[0].Extras["SeedMin"] = Server.Current.MatchConfigs.Configs[0].Extras["SeedMax"] = 10127L;
		MatchManager.Instance.RefreshConfigs();
		User.Instance.SetSetting("Currency_Coins", 1000);
		EngineLoop.Step(2);
		MatchScene.Enter(MatchScene.Card("Rookie"));
		EngineLoop.StepSeconds(HTR2GlobalConfig.Instance.OnevOneMatchmakeTimeout + 1.0f);
		MatchScene.WaitForKickOff();
		OneOnOneData lMatch = MatchManager.Instance.ActiveOneOnOne;
		Assert.Equal(10127, lMatch.MatchSeed);

		// The program's player plays the match, kicking the ball at each target in reach.
		TrackThemeTests.Drive(60f, () => lMatch.mPlayer.Score > 0);

		// Driving stops as soon as the score passes zero, so exactly one goal is expected.
		Assert.Equal(1, lMatch.mPlayer.Score);
		SocialWorld.NoExceptions();
	}

	[Fact]
	public void DrawRefundsTheEntryOnlyWhenCollected()
	{
		MatchScene.Start();
		MatchScene.StoreReplay("Rookie", 2);
		MatchScene.Enter(MatchScene.Card("Rookie"));
		MatchScene.WaitForKickOff();

		// Two goals each is a draw; the entry stays spent until the refund is collected.
		MatchScene.PlayOut(2);
		Assert.Equal(900, SocialWorld.Balance("Currency_Coins"));
		UIScene.Click(End1v1Result.Instance.transform.Find("Button_RefundCollect").GetComponent<UIButton>());

		Assert.Equal(1000, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal(1, SocialWorld.Balance("_1v1Cat_Rookie_Single_Draw"));
		SocialWorld.NoExceptions();
	}

	[Fact]
	public void AppPausedDuringTheCountdownQuitsTheMatchWithoutTheFeeOnResume()
	{
		MatchScene.Start();
		MatchScene.Enter(MatchScene.Card("Rookie"));
		// Steps until the match is confirmed, so the pause falls in the countdown before kick-off.
		BootTests.StepUntil(() => MatchManager.Instance.ActiveOneOnOne != null && MatchManager.Instance.ActiveOneOnOne.MatchConfirmed);

		EngineLoop.SendToAll("OnApplicationPause", true);
		EngineLoop.StepSeconds(5.0f);
		EngineLoop.SendToAll("OnApplicationPause", false);
		EngineLoop.Step(2);
		Assert.Equal(LocalisationManager.Instance.GetLocalisation(LocalisationEnum._1v1EndLostConnection), SocialWorld.DialogText);
		UIScene.Answer("Tick");
		EngineLoop.Step(2);

		Assert.False(OneVsOneMatchmakingScreen.Instance.IsScreenActive);
		Assert.NotEqual(GameController.State.Endless, GameController.Instance.state);
		Assert.Null(MatchManager.Instance.ActiveOneOnOne);
		// Kick-off never came, so the entry was never taken and the balance stays at 1000.
		Assert.Equal(1000, SocialWorld.Balance("Currency_Coins"));
		SocialWorld.NoExceptions();
	}

	[Fact]
	public void CardShortOfTheEntryOffersAnAdvertForTheRestFromHalfTheCost()
	{
		MatchScene.Start();
		// The adverts, readied with the server's advert configuration.
		EngineLoop.StepSeconds(11.0f);
		WatchAdvertPopup lAdvert = WatchAdvertPopup.Instance;
		OneVsOneConfigTile lCard = MatchScene.Card("Rookie");

		// 49 coins is short of half the 100-coin entry, so only the need-more-coins popup shows.
		User.Instance.SetSetting("Currency_Coins", 49);
		MatchScene.Enter(lCard);
		Assert.True(NeedMoreCoinsPopup.Instance.IsScreenActive);
		Assert.False(lAdvert.IsScreenActive);
		NeedMoreCoinsPopup.Instance.HideMenu();

		// 60 coins reaches half the entry, so the advert is offered for the rest.
		User.Instance.SetSetting("Currency_Coins", 60);
		MatchScene.Enter(lCard);
		Assert.True(lAdvert.IsScreenActive);
		lAdvert.OnWatchClicked();
		EngineLoop.Step(3);

		Assert.True(OneVsOneMatchmakingScreen.Instance.IsScreenActive);
		Assert.Equal(100, SocialWorld.Balance("Currency_Coins"));
		int lRefund;
		User.Instance.GetSetting("RefundAmount", out lRefund);
		// The refund amount records the player's own 60 coins, not the 100 balance after the
		// advert.
		Assert.Equal(60, lRefund);
		SocialWorld.NoExceptions();
	}
}
