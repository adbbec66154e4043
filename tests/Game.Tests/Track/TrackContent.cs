using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Track content built with the host's builders (TrackScene) the way the authored prefabs hold
/// it: straight layouts of splines, track pieces on them, layers of track objects, the layer
/// matrices and the builder data, given to Resources under one theme so that the track system
/// loads them through ResMan.
/// </summary>
static class TrackContent
{
	public const string kTheme = "Day";

	public static ResourceMan.Context context;
	static TrackRefBase s_Layout;

	/// <summary>
	/// A fresh run scene (player, pickups and the rest, see RunScene) for the track system to
	/// work in, with an empty theme to add track content to.
	/// </summary>
	public static RunScene Reset(System.Action<RunScene> pBeforeStart = null)
	{
		RunScene lScene = RunScene.Create(pBeforeStart);
		context = new ResourceMan.Context(kTheme);
		TrackScene.Begin();
		ResourceMan.ResMan.Instance = new ResourceMan.ResMan(false);
		return lScene;
	}

	/// <summary>
	/// Lists pPath in the theme and lets Resources hand out pAsset for it.
	/// </summary>
	public static void Add(string pPath, Object pAsset)
	{
		TrackScene.Add(pPath, pAsset);
		ResourceMan.ResMan.Instance.LoadThemeIndex(kTheme);
	}

	/// <summary>
	/// A straight layout pLength long: the alignment spline and the lanes "Lane0" to "Lane2" at
	/// x -3, 0 and 3 (TrackScene.Layout).
	/// </summary>
	public static TrackRefBase Layout(string pName, float pLength)
	{
		s_Layout = TrackScene.Layout(pName, pLength);
		return s_Layout;
	}

	public static StaticTrack Track(string pPath, TrackRefBase pLayout, TrackCategory pCategories)
	{
		StaticTrack lTrack = TrackScene.Track<StaticTrack>(pPath, pLayout, pCategories);
		ResourceMan.ResMan.Instance.LoadThemeIndex(kTheme);
		return lTrack;
	}

	public static GameTrackLayer Layer(string pPath, TrackRefBase pLayout, LayerCategory pCategories, params TrackObjectData[] pData)
	{
		GameTrackLayer lLayer = TrackScene.Layer(pPath, pLayout, pCategories, pData);
		ResourceMan.ResMan.Instance.LoadThemeIndex(kTheme);
		return lLayer;
	}

	public static T Data<T>(string pSpline, float pDistance, string pModel = null, string pCollision = null) where T : TrackObjectData
	{
		return TrackScene.Data<T>(pSpline, pDistance, pModel, pCollision);
	}

	public static T Asset<T>(string pPath) where T : Component
	{
		T lAsset = TrackScene.Asset<T>(pPath);
		ResourceMan.ResMan.Instance.LoadThemeIndex(kTheme);
		return lAsset;
	}

	/// <summary>
	/// The builder data (TrackScene.BuilderData) with an empty decoration and boost layer on the
	/// last layout made, and pInstances pooled nodes per track.
	/// </summary>
	public static TrackBuilderData BuilderData(string[] pTracks, int pInstances, string[] pLaneItems, string[] pBaseMeshes)
	{
		const string lDecoration = "Prefabs/Track Layers/Decorations/Empty.prefab";
		const string lBoost = "Prefabs/Track Layers/Boost/Empty.prefab";
		TrackScene.Layer(lDecoration, s_Layout, 0);
		TrackScene.Layer(lBoost, s_Layout, 0);
		TrackBuilderData lData = TrackScene.BuilderData(new GameObject("TrackBuilderData"), pTracks, pInstances, pLaneItems, pBaseMeshes, new[] { lDecoration }, new[] { lBoost });
		ResourceMan.ResMan.Instance.LoadThemeIndex(kTheme);
		return lData;
	}

	/// <summary>
	/// A track builder that has built everything from pData, run as the engine runs coroutines.
	/// </summary>
	public static TrackBuilder Build(TrackBuilderData pData)
	{
		TrackBuilder lBuilder = new GameObject("Builder").AddComponent<TrackBuilder>();
		lBuilder.objectRangeAhead = 30f;
		lBuilder.objectRangeBehind = 10f;
		lBuilder.assetRangeAhead = 20f;
		lBuilder.assetRangeBehind = 5f;
		lBuilder.Initialise(pData, new GameTrackServiceProvider(null), DecorationLevel.Fantastic);
		float lProgress = 0f;
		lBuilder.StartCoroutine(lBuilder.BuildAll(context, new[] { context }, 1f, 1f, Vector3.zero, false, false, YieldTimer.NeverYield, p => lProgress = p));
		for (int i = 0; i < 600 && lProgress < 1f; i++)
		{
			EngineLoop.Step();
		}
		return lBuilder;
	}

	/// <summary>
	/// A straight track pLength long whose lane item layer holds pData, built and placed at the
	/// origin as the first section.
	/// </summary>
	public static TrackNode Section(float pLength, params TrackObjectData[] pData)
	{
		const string lTrack = "Prefabs/Track Prefabs/Straight.prefab";
		const string lItems = "Prefabs/Track Layers/LaneItems/Items.prefab";
		const string lGround = "Prefabs/Track Layers/BaseMeshes/Ground.prefab";
		TrackRefBase lLayout = Layout("Straight Layout", pLength);
		Track(lTrack, lLayout, TrackCategory.Random);
		Layer(lItems, lLayout, 0, pData);
		Layer(lGround, lLayout, 0);
		TrackBuilder lBuilder = Build(BuilderData(new[] { lTrack }, 2, new[] { lItems }, new[] { lGround }));
		return lBuilder.AddTrack(new TrackQueueItem { trackPrefabPath = lTrack, laneitem = lItems, baseMesh = lGround, themeContext = context, speed = 10f });
	}

	/// <summary>
	/// An endless controller with pData, speed rising from 10 to 20 over 10 seconds and zones of
	/// 200, built as GameController.Load builds it.
	/// </summary>
	public static EndlessTrackController Controller(TrackBuilderData pData)
	{
		EndlessTrackController lController = new GameObject("Endless").AddComponent<EndlessTrackController>();
		lController.builderData = pData;
		lController.timeSpeedCurve = new SpeedTimeCurve { speedOverTime = AnimationCurve.Linear(0f, 10f, 10f, 20f) };
		lController.zoneDimensions = new List<ZoneDimensions> { new ZoneDimensions { approxZoneLength = 200f } };
		lController.SetQueueThemeContext(context);
		bool lDone = false;
		lController.StartCoroutine(lController.Build(new ThemeData { day = context }, DecorationLevel.Fantastic, YieldTimer.NeverYield, p => lDone = p >= 1f));
		for (int i = 0; i < 600 && !lDone; i++)
		{
			EngineLoop.Step();
		}
		return lController;
	}

	/// <summary>
	/// A run of pScene (from Reset) on a track: a start piece 50 long, then pieces whose lane items
	/// are pData (each first met 50 further on) and empty spacers, with the controller the game
	/// controller holds; the main menu lays the starting tracks, the Play button's start resets
	/// the run's values, then the player runs.
	/// </summary>
	public static EndlessTrackController Run(RunScene pScene, params TrackObjectData[] pData)
	{
		const string lStart = "Prefabs/Track Prefabs/Start.prefab";
		const string lTrack = "Prefabs/Track Prefabs/Straight.prefab";
		const string lItems = "Prefabs/Track Layers/LaneItems/Items.prefab";
		const string lSpacer = "Prefabs/Track Layers/LaneItems/Spacer.prefab";
		const string lGround = "Prefabs/Track Layers/BaseMeshes/Ground.prefab";
		TrackRefBase lLayout = Layout("Straight Layout", 50f);
		Track(lStart, lLayout, TrackCategory.Start);
		Track(lTrack, lLayout, TrackCategory.Random);
		Layer(lItems, lLayout, 0, pData);
		Layer(lSpacer, lLayout, LayerCategory.TrackSpacer);
		Layer(lGround, lLayout, 0);
		EndlessTrackController lController = Controller(BuilderData(new[] { lStart, lTrack }, 6, new[] { lItems, lSpacer }, new[] { lGround }));
		Object.DestroyImmediate(pScene.Game.endlessController.gameObject);
		pScene.Game.endlessController = lController;
		SceneBuilder.Set(pScene.Game, "themeData", new[] { new ThemeData { identifier = kTheme, day = context } });
		SceneBuilder.Add<EffectsManager>("EffectsManager", null, e => e.m_EffectStates = new List<EffectsState> { new EffectsState { effectName = kTheme, transitions = new TransitionData[0] } });
		// What the game controller's boot (Start) hands on: the connection indicator and the cameras.
		pScene.Game.OfflineIndicatorController = new FuzzNetClient.ConnectivityMonitor.IndicatorController(FuzzNetClient.ConnectivityMonitor.Primary);
		SceneBuilder.Set(pScene.Game, "m_CameraController", pScene.Camera);
		pScene.Game.tutorialComplete = true;
		pScene.Game.ExitGame(null);
		pScene.Ui.ResetGame();
		pScene.StartRun();
		return lController;
	}

	public static void AssertNear(Vector3 pExpected, Vector3 pActual)
	{
		Xunit.Assert.True((pExpected - pActual).magnitude < 0.001f, "Expected " + pExpected + " but was " + pActual);
	}
}
