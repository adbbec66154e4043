using FuzzNetClient.FuzzServer;
using FuzzNetClient.Matchmaking.Matchmaking;
using UnityEngine;

/// <summary>
/// Test helper: the program started to its main menu, with short matches (3 s), and the way from
/// its 1v1 button to a tier card; for the tests that still build their own scene, the run scene
/// (see RunScene) made ready for matches with the host's match screens added on demand.
/// </summary>
public static class MatchScene
{
	/// <summary>
	/// The program's start to the main menu, matches and tournaments shortened to 3 s, the player
	/// with pCoins coins.
	/// </summary>
	public static void Start(int pCoins = 1000)
	{
		BootTests.Start();
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.MainMenu);
		foreach (MatchmakingConfig lConfig in Server.Current.MatchConfigs.Configs)
		{
			lConfig.Extras["MatchDuration"] = 3L;
		}
		foreach (MatchmakingConfig lConfig in Server.Current.TournamentConfigs.Configs)
		{
			lConfig.Extras["MatchDuration"] = 3L;
		}
		MatchManager.Instance.RefreshConfigs();
		TournamentManager.Instance.FetchConfigs(null);
		User.Instance.SetSetting("Currency_Coins", pCoins);
		EngineLoop.Step(2);
	}

	/// <summary>
	/// The main menu's 1v1 button clicked: the selection screen's tier card of the category.
	/// </summary>
	public static OneVsOneConfigTile Card(string pCategory)
	{
		UIScene.Click(GameObject.Find("OneVsOneButton").GetComponent<UIButton>());
		EngineLoop.Step();
		return System.Array.Find(OneVsOneMatchSelectionScreen.Instance.GetComponentsInChildren<OneVsOneConfigTile>(true), c => c.Category == pCategory);
	}

	/// <summary>
	/// The card's main button clicked, as the player enters its tier.
	/// </summary>
	public static void Enter(OneVsOneConfigTile pCard)
	{
		UIScene.Click(pCard.transform.Find("ButtonMain").GetComponent<UIButton>());
		EngineLoop.Step();
	}

	public static RunScene Create(System.Action<RunScene> pBeforeStart = null)
	{
		RunScene lScene = TrackContent.Reset(pBeforeStart);
		// Short matches, so that a test plays one to its end.
		foreach (MatchmakingConfig lConfig in Server.Current.MatchConfigs.Configs)
		{
			lConfig.Extras["MatchDuration"] = 3L;
		}
		MatchManager.Instance.RefreshConfigs();
		LayTrack(lScene);
		SocialWorld.Root = lScene.UiRoot;
		SocialWorld.Add<EffectsManager>("EffectsManager");
		// The match clock's last seconds jiggle.
		SocialWorld.Set(lScene.Hud, "m_TimerJiggleTweens", new UITweener[] { new GameObject("Jiggle").AddComponent<TweenScale>() });
		SocialWorld.Add<MainMenuScreen>("MainMenu");
		SocialWorld.Add<ChallengeManager>("ChallengeManager");
		SocialWorld.Add<FacebookPictureHelper>("FacebookPictureHelper");
		SocialWorld.Add<TeamManager>("TeamManager");
		SocialWorld.Add<FriendChallengeManager>("FriendChallengeManager");
		SocialWorld.Add<LevelUpPopup>("LevelUpPopup");
		SocialWorld.Add<OneVsOneMatchSelectionScreen>("MatchSelection", s => SocialWorld.Set(s, "m_Ranks", System.Array.ConvertAll(new int[8], i => new OneVsOneMatchSelectionScreen.RankCustomization())));
		lScene.Game.OfflineIndicatorController = new FuzzNetClient.ConnectivityMonitor.IndicatorController(FuzzNetClient.ConnectivityMonitor.Primary);
		SocialWorld.Dialog();
		new GameObject("BackButton").transform.SetParent(SocialWorld.Panel("Wait", SocialWorld.Root).transform, false);
		EngineLoop.Step(2);
		return lScene;
	}

	/// <summary>
	/// The track a match is played on: a start piece and straight pieces of spacers and set
	/// pieces, in the run scene's one theme.
	/// </summary>
	private static void LayTrack(RunScene pScene)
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
		pScene.Game.endlessController = lController;
		SocialWorld.Set(pScene.Game, "themeData", new[] { lTheme });
	}

	/// <summary>The host's matchmaking screen, on the built scene.</summary>
	public static OneVsOneMatchmakingScreen MatchmakingScreen()
	{
		return MatchScreens.Matchmaking(SocialWorld.Root);
	}

	/// <summary>
	/// The host's tier card of the Rookie tier, as the match selection screen shows it.
	/// </summary>
	public static OneVsOneConfigTile RookieCard()
	{
		OneVsOneConfigTile lCard = Object.Instantiate(MatchScreens.TierCard());
		lCard.Init((OneVsOneConfig)MatchManager.Instance.GetConfig("Rookie"), GameController.GameType.OneVsOne);
		return lCard;
	}

	/// <summary>
	/// Steps until the run of the match has started (the intro is over).
	/// </summary>
	public static void WaitForKickOff()
	{
		for (int i = 0; i < 1200 && GameController.Instance.state != GameController.State.Endless; i++)
		{
			EngineLoop.Step();
		}
	}

	/// <summary>
	/// Another player's replay of the tier on the server, its goals at 0.5 s intervals.
	/// </summary>
	public static void StoreReplay(string pTier, int pGoals)
	{
		float[] lTimes = new float[pGoals];
		for (int i = 0; i < pGoals; i++)
		{
			lTimes[i] = 0.5f * (i + 1);
		}
		Server.Current.Replays.Add(new Server.StoredReplay { Owner = "rival", Replay = new FuzzNetClient.Welrovio.BotReplay.BotReplay { Config = pTier, Seed = 7, Timestamps = lTimes } });
	}

	/// <summary>
	/// The player scores pGoals goals in the run, 0.3 s apart, and plays it out.
	/// </summary>
	public static void PlayOut(int pGoals)
	{
		for (int i = 0; i < pGoals; i++)
		{
			GamePoints.AddPoints(10);
			EngineLoop.StepSeconds(0.3f);
		}
		EngineLoop.StepSeconds(12.0f);
	}
}
