using FuzzNetClient.FuzzServer;
using FuzzNetClient.Matchmaking.Matchmaking;
using FuzzNetClient.Welrovio.BotReplay;
using UnityEngine;
using Xunit;

/// <summary>
/// 1v1 matches against the server stand-in: found (a bot when no one else is searching), seeded,
/// played on the run scene, and settled with the entry fee and the prize.
/// </summary>
public class MatchTests
{
	private readonly RunScene m_Scene;

	public MatchTests()
	{
		m_Scene = TrackContent.Reset();
		// Short matches, so that a test plays one to its end.
		foreach (MatchmakingConfig lConfig in Server.Current.MatchConfigs.Configs)
		{
			lConfig.Extras["MatchDuration"] = 3L;
		}
		MatchManager.Instance.RefreshConfigs();
		LayTrack();
		SocialWorld.Root = m_Scene.UiRoot;
		SocialWorld.Add<EffectsManager>("EffectsManager");
		// The match clock's last seconds jiggle.
		SocialWorld.Set(m_Scene.Hud, "m_TimerJiggleTweens", new UITweener[] { new GameObject("Jiggle").AddComponent<TweenScale>() });
		SocialWorld.Add<MainMenuScreen>("MainMenu");
		SocialWorld.Add<ChallengeManager>("ChallengeManager");
		SocialWorld.Add<OneVsOneMatchSelectionScreen>("MatchSelection", s => SocialWorld.Set(s, "m_Ranks", System.Array.ConvertAll(new int[8], i => new OneVsOneMatchSelectionScreen.RankCustomization())));
		m_Scene.Game.OfflineIndicatorController = new FuzzNetClient.ConnectivityMonitor.IndicatorController(FuzzNetClient.ConnectivityMonitor.Primary);
		SocialWorld.Add<Message>("Message");
		EngineLoop.Step(2);
	}

	/// <summary>
	/// The track a match is played on: a start piece and straight pieces of spacers and set
	/// pieces, in the run scene's one theme.
	/// </summary>
	private void LayTrack()
	{
		const string lStraight = "Prefabs/Track Prefabs/Straight.prefab";
		const string lStart = "Prefabs/Track Prefabs/Start.prefab";
		const string lSetPiece = "Prefabs/Track Layers/LaneItems/SetPiece.prefab";
		const string lSpacer = "Prefabs/Track Layers/LaneItems/Spacer.prefab";
		const string lGround = "Prefabs/Track Layers/BaseMeshes/Ground.prefab";
		TrackRefBase lLayout = TrackContent.Layout("Straight Layout", 50f);
		TrackContent.Track(lStraight, lLayout, TrackCategory.Random);
		TrackContent.Track(lStart, lLayout, TrackCategory.Start);
		TrackContent.Layer(lSetPiece, lLayout, LayerCategory.SetPiece);
		TrackContent.Layer(lSpacer, lLayout, LayerCategory.TrackSpacer);
		TrackContent.Layer(lGround, lLayout, 0);
		TrackBuilderData lData = TrackContent.BuilderData(new[] { lStraight, lStart }, 8, new[] { lSetPiece, lSpacer }, new[] { lGround });

		EndlessTrackController lController = new GameObject("Endless").AddComponent<EndlessTrackController>();
		lController.builderData = lData;
		lController.timeSpeedCurve = new SpeedTimeCurve { speedOverTime = AnimationCurve.Linear(0f, 10f, 10f, 20f) };
		lController.zoneDimensions = new System.Collections.Generic.List<ZoneDimensions> { new ZoneDimensions { approxZoneLength = 200f } };
		lController.challengeCriteriaStarter = new EndlessTrackCriteriaData { trackCatsRequire = TrackCategory.Random, laneItemsRequire = LayerCategory.SetPiece };
		lController.challengeCriteria = new EndlessTrackCriteriaData { trackCatsRequire = TrackCategory.Random, laneItemsRequire = LayerCategory.SetPiece };
		lController.challengeCriteriaSpacers = new EndlessTrackCriteriaData { trackCatsRequire = TrackCategory.Random, laneItemsRequire = LayerCategory.TrackSpacer };
		ThemeData lTheme = new ThemeData { day = TrackContent.context };
		lController.SetQueueThemeContext(TrackContent.context);
		bool lDone = false;
		lController.StartCoroutine(lController.Build(lTheme, DecorationLevel.Fantastic, YieldTimer.NeverYield, p => lDone = p >= 1f));
		for (int i = 0; i < 600 && !lDone; i++)
		{
			EngineLoop.Step();
		}
		m_Scene.Game.endlessController = lController;
		SocialWorld.Set(m_Scene.Game, "themeData", new[] { lTheme });
	}

	private static OneVsOneMatchmakingScreen MatchmakingScreen()
	{
		GameObject lObject = new GameObject("OneVsOneMatchmaking");
		lObject.transform.SetParent(SocialWorld.Root, false);
		lObject.SetActive(false);
		SocialWorld.Add<OneVsOneShinPads>(lObject);
		return SocialWorld.Add<OneVsOneMatchmakingScreen>(lObject, s =>
		{
			GameObject lOpponent = new GameObject("Opponent");
			lOpponent.transform.SetParent(s.transform, false);
			lOpponent.AddComponent<TweenPosition>();
			SocialWorld.Set(s, "m_OpponentDisplay", lOpponent);
		});
	}

	private static End1v1Result ResultScreen()
	{
		GameObject lObject = new GameObject("End1v1Result");
		lObject.transform.SetParent(SocialWorld.Root, false);
		lObject.SetActive(false);
		SocialWorld.Add<OneVsOneShinPads>(lObject);
		return SocialWorld.Add<End1v1Result>(lObject);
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
		MatchmakingScreen().ShowMenu("Rookie");
		EngineLoop.StepSeconds(HTR2GlobalConfig.Instance.OnevOneMatchmakeTimeout + 5.0f);
	}

	/// <summary>
	/// The player scores pGoals goals in the run, 0.3 s apart, and plays it out.
	/// </summary>
	private static void PlayOut(int pGoals)
	{
		for (int i = 0; i < pGoals; i++)
		{
			GamePoints.AddPoints(10);
			EngineLoop.StepSeconds(0.3f);
		}
		EngineLoop.StepSeconds(12.0f);
	}

	[Fact]
	public void MatchFallsBackToAnotherPlayersReplayAndChargesTheFeeAtKickOff()
	{
		StoreReplay();
		User.Instance.SetSetting("Currency_Coins", 1000);
		GameController.Instance.ActiveGameType = GameController.GameType.OneVsOne;

		MatchmakingScreen().ShowMenu("Rookie");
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
		End1v1Result lResult = ResultScreen();
		KickOffAgainstABot();

		PlayOut(3);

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
		End1v1Result lResult = ResultScreen();
		KickOffAgainstABot();

		PlayOut(2);
		Assert.Equal(900, SocialWorld.Balance("Currency_Coins"));
		lResult.Button_RefundCollect();

		Assert.Equal(1000, SocialWorld.Balance("Currency_Coins"));
		SocialWorld.NoExceptions();
	}
}
