using FuzzNetClient.FuzzServer;
using FuzzNetClient.Welrovio.BotReplay;
using UnityEngine;
using Xunit;

/// <summary>
/// 1v1 matches against the server stand-in: found (a bot when no one else is searching), seeded,
/// played on the run scene, and settled with the entry fee and the prize.
/// </summary>
public class MatchTests
{
	public MatchTests()
	{
		MatchScene.Create();
	}

	/// <summary>
	/// Another player's replay of the Rookie tier on the server: two goals, at 0.5 s and 1 s.
	/// </summary>
	private static void StoreReplay()
	{
		Server.Current.Replays.Add(new Server.StoredReplay { Owner = "rival", Replay = new BotReplay { Config = "Rookie", Seed = 7, Timestamps = new[] { 0.5f, 1.0f } } });
	}

	/// <summary>
	/// The player searches the Rookie tier (entry 100 coins, prize 200) with 1000 coins: no one
	/// else searches, so a bot is prepared and the countdown runs to kick-off.
	/// </summary>
	private static void KickOffAgainstABot()
	{
		User.Instance.SetSetting("Currency_Coins", 1000);
		GameController.Instance.ActiveGameType = GameController.GameType.OneVsOne;
		MatchScene.MatchmakingScreen().ShowMenu("Rookie");
		EngineLoop.StepSeconds(HTR2GlobalConfig.Instance.OnevOneMatchmakeTimeout + 5.0f);
	}

	[Fact]
	public void MatchFallsBackToAnotherPlayersReplayAndChargesTheFeeAtKickOff()
	{
		StoreReplay();
		User.Instance.SetSetting("Currency_Coins", 1000);
		GameController.Instance.ActiveGameType = GameController.GameType.OneVsOne;

		MatchScene.MatchmakingScreen().ShowMenu("Rookie");
		EngineLoop.StepSeconds(HTR2GlobalConfig.Instance.OnevOneMatchmakeTimeout + 1.0f);

		OneOnOneData lMatch = MatchManager.Instance.ActiveOneOnOne;
		Assert.IsType<OneOnOneReplayBot>(lMatch.mOpponent);
		Assert.InRange(lMatch.MatchSeed, 1, 100000);
		Assert.Equal(1000, SocialWorld.Balance("Currency_Coins"));

		EngineLoop.StepSeconds(5.0f);
		Assert.Equal(900, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal(GameController.State.Endless, GameController.Instance.state);
		SocialWorld.NoExceptions();
	}

	[Fact]
	public void MatchWonOnTheClockPaysThePrizeAndATrophyAndUploadsTheRun()
	{
		StoreReplay();
		End1v1Result lResult = MatchScene.ResultScreen<End1v1Result>();
		KickOffAgainstABot();

		MatchScene.PlayOut(3);

		SocialWorld.NoExceptions();
		Assert.True(lResult.IsScreenActive);
		Assert.Equal(1100, SocialWorld.Balance("Currency_Coins"));
		Assert.Equal(1, SocialWorld.Balance("Currency_Trophies"));
		BotReplay lUploaded = Server.Current.Replays.Find(r => r.Owner == SocialWorld.Me).Replay;
		Assert.Equal(3, lUploaded.Timestamps.Length);
	}

	[Fact]
	public void DrawRefundsTheEntryOnlyWhenCollected()
	{
		StoreReplay();
		End1v1Result lResult = MatchScene.ResultScreen<End1v1Result>();
		KickOffAgainstABot();

		MatchScene.PlayOut(2);
		Assert.Equal(900, SocialWorld.Balance("Currency_Coins"));
		lResult.Button_RefundCollect();

		Assert.Equal(1000, SocialWorld.Balance("Currency_Coins"));
		SocialWorld.NoExceptions();
	}

	[Fact]
	public void AppPausedDuringTheCountdownQuitsTheMatchWithoutTheFeeOnResume()
	{
		User.Instance.SetSetting("Currency_Coins", 1000);
		GameController.Instance.ActiveGameType = GameController.GameType.OneVsOne;
		OneVsOneMatchmakingScreen lScreen = MatchScene.MatchmakingScreen();
		lScreen.ShowMenu("Rookie");
		for (int i = 0; i < 1200 && (MatchManager.Instance.ActiveOneOnOne == null || !MatchManager.Instance.ActiveOneOnOne.MatchConfirmed); i++)
		{
			EngineLoop.Step();
		}

		EngineLoop.SendToAll("OnApplicationPause", true);
		EngineLoop.StepSeconds(5.0f);
		EngineLoop.SendToAll("OnApplicationPause", false);
		EngineLoop.Step(2);
		Assert.Equal(LocalisationManager.Instance.GetLocalisation(LocalisationEnum._1v1EndLostConnection), SocialWorld.DialogText);
		Message.Instance.OnTickPressed();
		EngineLoop.Step(2);

		Assert.False(lScreen.IsScreenActive);
		Assert.NotEqual(GameController.State.Endless, GameController.Instance.state);
		Assert.Null(MatchManager.Instance.ActiveOneOnOne);
		Assert.Equal(1000, SocialWorld.Balance("Currency_Coins"));
		SocialWorld.NoExceptions();
	}

	/// <summary>
	/// The match selection screen's two tabs, each a grid, and the tier card it makes.
	/// </summary>
	private static OneVsOneMatchSelectionScreen SelectionWithTabs()
	{
		OneVsOneMatchSelectionScreen lSelection = OneVsOneMatchSelectionScreen.Instance;
		SocialWorld.Set(lSelection, "m_Screens", new[]
		{
			new OneVsOneMatchSelectionScreen.Screen { m_Tab = OneVsOneMatchSelectionScreen.Screen.eTab.ONE_VS_ONE, m_Root = new GameObject("OneVsOne", typeof(UIGrid)) },
			new OneVsOneMatchSelectionScreen.Screen { m_Tab = OneVsOneMatchSelectionScreen.Screen.eTab.TOURNAMENT, m_Root = new GameObject("Tournament", typeof(UIGrid)) },
		});
		SocialWorld.Set(lSelection, "m_TilePrefab", SocialWorld.Prefab<OneVsOneConfigTile>("TierCard"));
		return lSelection;
	}

	[Fact]
	public void SelectionScreenShowsACardForEachTierAndTournamentAndACardEntersItsTier()
	{
		User.Instance.SetSetting("Currency_Coins", 1000);
		MatchScene.MatchmakingScreen();
		OneVsOneMatchSelectionScreen lSelection = SelectionWithTabs();

		lSelection.ShowMenu();
		EngineLoop.Step();

		OneVsOneMatchSelectionScreen.Screen[] lTabs = (OneVsOneMatchSelectionScreen.Screen[])SocialWorld.Get(lSelection, "m_Screens");
		OneVsOneConfigTile[] lCards = lTabs[0].m_Root.GetComponentsInChildren<OneVsOneConfigTile>();
		Assert.Equal(new[] { "Rookie", "Amateur", "Professional", "Champion", "Superstar" }, System.Array.ConvertAll(lCards, c => c.Category));
		Assert.Equal("Tournament", lTabs[1].m_Root.GetComponentInChildren<OneVsOneConfigTile>().Category);

		lCards[0].Callback_Click();
		Assert.True(OneVsOneMatchmakingScreen.Instance.IsScreenActive);
		Assert.Equal("Rookie", OneVsOneMatchmakingScreen.Instance.m_ActiveSearchCategory);
		SocialWorld.NoExceptions();
	}

	[Fact]
	public void CardShortOfTheEntryOffersAnAdvertForTheRestFromHalfTheCost()
	{
		// The adverts, readied with the server's advert configuration.
		SocialWorld.Add<MiderelAdverts>("Adverts");
		EngineLoop.StepSeconds(11.0f);
		MatchScene.MatchmakingScreen();
		SocialWorld.Add<NeedMoreCoinsPopup>("NeedMoreCoins").gameObject.SetActive(false);
		WatchAdvertPopup lAdvert = SocialWorld.Add<WatchAdvertPopup>("WatchAdvert");
		lAdvert.gameObject.SetActive(false);
		OneVsOneConfigTile lCard = MatchScene.RookieCard();

		User.Instance.SetSetting("Currency_Coins", 49);
		lCard.Callback_Click();
		Assert.True(NeedMoreCoinsPopup.Instance.IsScreenActive);
		Assert.False(lAdvert.IsScreenActive);
		NeedMoreCoinsPopup.Instance.HideMenu();

		User.Instance.SetSetting("Currency_Coins", 60);
		lCard.Callback_Click();
		Assert.True(lAdvert.IsScreenActive);
		lAdvert.OnWatchClicked();
		EngineLoop.Step(3);

		Assert.True(OneVsOneMatchmakingScreen.Instance.IsScreenActive);
		Assert.Equal(100, SocialWorld.Balance("Currency_Coins"));
		int lRefund;
		User.Instance.GetSetting("RefundAmount", out lRefund);
		Assert.Equal(60, lRefund);
		SocialWorld.NoExceptions();
	}
}
