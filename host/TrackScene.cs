using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The track the RaceTrack scene's GameController builds from: the EndlessTrackController prefab
/// with its inspector values, and the track pieces, layers, layer matrices and track objects of
/// theme "Day" that ResMan loads, handed to Resources as the project's prefabs would be, with the
/// builders that make them (the tests lay their tracks with the same). Art is blank.
/// </summary>
public static class TrackScene
{
	public const string kTheme = "Day";
	public const string kAlignment = "Alignment";
	const string kStraight = "Prefabs/Track Prefabs/Straight.prefab";
	const string kWall = "Prefabs/Track Objects/Wall.collision.prefab";
	const string kCoin = "Prefabs/Pickups/CoinSmall.prefab";
	const string kCloud = "Prefabs/Decorations/Cloud.model.prefab";
	public const string kMagnetModel = "Prefabs/Pickups/Magnet.prefab";
	public const string kScoreMultiplierModel = "Prefabs/Pickups/ScoreMultiplier.prefab";
	const float kLength = 50f;
	static readonly List<string> s_Files = new List<string>();

	/// <summary>The track list the tutorial run plays (GameController.tutorialTrackList), made with the controller.</summary>
	public static TrackSectionListData TutorialTrackList { get; private set; }

	/// <summary>
	/// The straight piece with lane items (the tutorial's end trigger, spacers, and runs of coins
	/// before a wall in the middle lane), a ground, clouds to decorate it and sky coins for a
	/// boost, and the controller prefab that builds them.
	/// </summary>
	public static EndlessTrackController CreateControllerPrefab()
	{
		Begin();
		GameObject lPrefab = EngineLoop.CreatePrefab("EndlessTrackController");
		TrackRefBase lLayout = Layout("StraightLayout", kLength);
		LaneEdges(Track<DynamicTrack>(kStraight, lLayout, TrackCategory.Start | TrackCategory.Random).transform, kLength);
		Asset<TrackObjectCollision>(kWall, Wall);
		Asset<CoinPickup>(kCoin, "ModelType", ScriptableObject.CreateInstance<CoinSmallPickup>());
		Asset<PickupBase>(kMagnetModel, "ModelType", ScriptableObject.CreateInstance<MagnetPickup>());
		Asset<PickupBase>(kScoreMultiplierModel, "ModelType", ScriptableObject.CreateInstance<ScoreMultiplierPickup>());
		Asset<CloudObjectModel>(kCloud);
		string lTutorial = Tutorial(lLayout);
		TutorialTrackList = SceneObjects.Prefab<TrackSectionListData>("TutorialTrackList",
			"sections", new[] { new TrackSectionData { name = "Tutorial", laneItems = new[] { lTutorial } } });
		List<string> lLaneItems = new List<string> { lTutorial };
		for (int i = 0; i < 10; i++)
		{
			lLaneItems.Add(LayerPath("Spacer" + i));
			Layer(lLaneItems[lLaneItems.Count - 1], lLayout, LayerCategory.TrackSpacer);
			lLaneItems.Add(LayerPath("Run" + i));
			PickupPathData lCoins = Data<PickupPathData>(kAlignment, 5f, kCoin);
			lCoins.zoneLength = 15f;
			lCoins.spacing = 3f;
			Layer(lLaneItems[lLaneItems.Count - 1], lLayout, 0, lCoins, Data<TrackObjectData>(kAlignment, kLength / 2f, null, kWall));
		}
		Layer(LayerPath("Ground"), lLayout, 0);
		string lClouds = LayerPath("Clouds");
		Layer(lClouds, lLayout, 0, Data<CloudObjectData>(kAlignment, 10f, kCloud), Data<CloudObjectData>(kAlignment, 35f, kCloud));
		string lSkyCoins = LayerPath("SkyCoins");
		PickupPathData lSky = Data<PickupPathData>(kAlignment, 0f, kCoin);
		lSky.skyPickup = true;
		lSky.zoneLength = kLength;
		lSky.spacing = 5f;
		Layer(lSkyCoins, lLayout, 0, lSky);
		EndlessTrackController lController = SceneObjects.Add<EndlessTrackController>(lPrefab);
		lController.builderData = BuilderData(lPrefab, new[] { kStraight }, 6, lLaneItems.ToArray(), new[] { LayerPath("Ground") }, new[] { lClouds }, new[] { lSkyCoins });
		lController.timeSpeedCurve.speedOverTime = AnimationCurve.Linear(0f, 12f, 120f, 20f);
		lController.zoneDimensions = new List<ZoneDimensions> { new ZoneDimensions { approxZoneLength = 500f } };
		lController.transitionDimensions = new[] { new TransitionDimensions { transitionLength = 50f, exitZoneLength = 50f } };
		return lController;
	}

	/// <summary>
	/// The pickups that placeholders and a boost's landing may place (PlaceholderPickupMgr's
	/// data): the magnet and the score multiplier, by their models in the theme.
	/// </summary>
	public static PlaceholderPickupMgr.Data PlaceholderPickups()
	{
		return new PlaceholderPickupMgr.Data
		{
			pickupData = new List<PlaceholderPickupMgr.PickupData>
			{
				new PlaceholderPickupMgr.PickupData { identifier = "Magnet", type = ePickups.Magnet, modelPath = kMagnetModel },
				new PlaceholderPickupMgr.PickupData { identifier = "ScoreMultiplier", type = ePickups.ScoreMultiplier, modelPath = kScoreMultiplierModel },
			},
		};
	}

	/// <summary>
	/// The pickups a start boost lands on, for each of the three boosts of a run
	/// (BoostPickupController's inspector list): the magnet and the score multiplier.
	/// </summary>
	public static Array BoostPickups()
	{
		Type lType = typeof(BoostPickupController).GetNestedType("PickupPathPoolData", System.Reflection.BindingFlags.NonPublic);
		Array lPools = Array.CreateInstance(lType, 3);
		for (int i = 0; i < lPools.Length; i++)
		{
			object lPool = Activator.CreateInstance(lType, true);
			SceneObjects.Set(lPool, "pickups", new[] { ePickups.Magnet, ePickups.ScoreMultiplier });
			lPools.SetValue(lPool, i);
		}
		return lPools;
	}

	static string LayerPath(string pName)
	{
		return "Prefabs/Track Layers/" + pName + ".prefab";
	}

	/// <summary>The tutorial's lane items: the trigger at which the tutorial ends, half way along.</summary>
	static string Tutorial(TrackRefBase pLayout)
	{
		string lPath = LayerPath("Tutorial");
		TriggerObjectData lEnd = Data<TriggerObjectData>(kAlignment, kLength / 2f);
		lEnd.layer = 14;
		lEnd.tag = "Trigger_Tutorial";
		lEnd.triggerName = "Tutorial_End";
		Layer(lPath, pLayout, LayerCategory.Tutorial, lEnd);
		return lPath;
	}

	/// <summary>
	/// The piece's lane edges: a collider tagged "LaneClosed" beyond each outer lane along its
	/// length, which stops a swipe out of the lanes (PlayerController.LaneChangeBlocked).
	/// </summary>
	static void LaneEdges(Transform pTrack, float pLength)
	{
		foreach (float lX in new[] { -1.5f, 1.5f })
		{
			BoxCollider lEdge = SceneObjects.Add<BoxCollider>("LaneEdge", pTrack);
			lEdge.gameObject.layer = (int)GameController.GameLayers.Obstacle;
			lEdge.gameObject.tag = "LaneClosed";
			lEdge.center = new Vector3(lX * TrackSystemHelper.kTypicalLaneWidth, 1.5f, pLength / 2f);
			lEdge.size = new Vector3(1f, 3f, pLength);
		}
	}

	/// <summary>
	/// The scene's ball on pBall: its model, and the marker under it whose tween plays once a
	/// kicked ball has stopped.
	/// </summary>
	public static BallController CreateBall(Transform pBall, GameObject pModel)
	{
		Transform lMarker = SceneObjects.Child(pBall, "Marker");
		TweenScale lTween = SceneObjects.Add<TweenScale>("MarkerTween", lMarker, "to", Vector3.one * 1.5f, "duration", 0.5f);
		lTween.enabled = false;
		return SceneObjects.Add<BallController>(pBall.gameObject, "p_BallModel", pModel, "p_MarkerAnchor", lMarker, "p_MarkerTween", lTween);
	}

	/// <summary>A wall across the middle lane that the player cannot get past.</summary>
	static void Wall(TrackObjectCollision pWall)
	{
		BoxCollider lBox = SceneObjects.Add<BoxCollider>("Wall", pWall.transform);
		lBox.gameObject.layer = (int)GameController.GameLayers.Obstacle;
		lBox.gameObject.tag = "ObstacleIndestructable";
		lBox.center = new Vector3(0f, 1f, 0f);
		lBox.size = new Vector3(1.5f, 2f, 0.5f);
	}

	/// <summary>Starts a theme's content afresh: its file list is empty.</summary>
	public static void Begin()
	{
		s_Files.Clear();
	}

	/// <summary>
	/// An asset of the theme: ResMan finds it through the theme's index (written anew with each
	/// asset), then loads it from Resources.
	/// </summary>
	public static void Add(string pResManPath, UnityEngine.Object pAsset)
	{
		s_Files.Add(pResManPath);
		Resources.Add(kTheme + "/" + pResManPath.Substring(0, pResManPath.LastIndexOf('.')), pAsset);
		Resources.Add(kTheme + "/" + ResourceMan.ResMan.kIndexName, new TextAsset(string.Join("\n", s_Files)));
	}

	/// <summary>
	/// A straight layout pLength long: the alignment spline down the middle and the lanes "Lane0"
	/// to "Lane2" a lane width apart beside it, each with one control point at either end, joined
	/// at the input and output.
	/// </summary>
	public static TrackRefBase Layout(string pName, float pLength)
	{
		DynamicTrackRef lLayout = SceneObjects.Prefab<DynamicTrackRef>(pName);
		TrackRefConnectionPoint lInput = new TrackRefConnectionPoint();
		TrackRefConnectionPoint lOutput = new TrackRefConnectionPoint();
		lLayout.alignmentSpline = Spline(lLayout.transform, kAlignment, 0f, pLength);
		lInput.alignmentSplineCP = lLayout.alignmentSpline.ControlPoints[0];
		lOutput.alignmentSplineCP = lLayout.alignmentSpline.ControlPoints[1];
		for (int i = 0; i < 3; i++)
		{
			TrackRefSpline lLane = Spline(lLayout.transform, "Lane" + i, (i - 1) * TrackSystemHelper.kTypicalLaneWidth, pLength);
			lInput.laneCPs.Add(lLane.ControlPoints[0]);
			lOutput.laneCPs.Add(lLane.ControlPoints[1]);
		}
		lLayout.inputs.Add(lInput);
		lLayout.outputs.Add(lOutput);
		return lLayout;
	}

	static TrackRefSpline Spline(Transform pLayout, string pName, float pX, float pLength)
	{
		TrackRefSpline lSpline = SceneObjects.Add<TrackRefSpline>(pName, pLayout);
		lSpline.Add(null).transform.localPosition = new Vector3(pX, 0f, 0f);
		lSpline.Add(null).transform.localPosition = new Vector3(pX, 0f, pLength);
		return lSpline;
	}

	/// <summary>A track piece (StaticTrack or DynamicTrack) on pLayout.</summary>
	public static T Track<T>(string pPath, TrackRefBase pLayout, TrackCategory pCategories) where T : TrackBase
	{
		T lTrack = SceneObjects.Prefab<T>(ResourceMan.ResMan.PrettyAssetName(pPath));
		lTrack.reference = pLayout;
		lTrack.categories = pCategories;
		Add(pPath, lTrack.gameObject);
		return lTrack;
	}

	/// <summary>A layer on pLayout with one configuration for every speed, holding pData.</summary>
	public static GameTrackLayer Layer(string pPath, TrackRefBase pLayout, LayerCategory pCategories, params TrackObjectData[] pData)
	{
		GameTrackLayer lLayer = SceneObjects.Prefab<GameTrackLayer>(ResourceMan.ResMan.PrettyAssetName(pPath));
		lLayer.SetRefTrack(pLayout);
		lLayer.categoryFlags = pCategories;
		lLayer.AddConfiguration("All speeds");
		lLayer.GetConfiguration(0).mirrorable = false;
		foreach (TrackObjectData lData in pData)
		{
			lData.transform.SetParent(lLayer.trackObjects, false);
		}
		Add(pPath, lLayer.gameObject);
		return lLayer;
	}

	/// <summary>
	/// Track object data of type T at pDistance along spline pSpline, pooled over the model's
	/// length of 2 around it.
	/// </summary>
	public static T Data<T>(string pSpline, float pDistance, string pModel = null, string pCollision = null) where T : TrackObjectData
	{
		T lData = SceneObjects.Add<T>(typeof(T).Name, null);
		lData.splineName = pSpline;
		lData.layerSplineDist = pDistance;
		lData.transform.localPosition = new Vector3(0f, 0f, pDistance);
		lData.modelBoundsMinZ = -1f;
		lData.modelBoundsMaxZ = 1f;
		lData.modelPrefabPath = pModel;
		lData.collisionPrefabPath = pCollision;
		return lData;
	}

	/// <summary>A model or collision prefab: a GameObject with component T and the given values, registered at pPath.</summary>
	public static T Asset<T>(string pPath, params object[] pValues) where T : Component
	{
		T lAsset = SceneObjects.Prefab<T>(ResourceMan.ResMan.PrettyAssetName(pPath), pValues);
		Add(pPath, lAsset.gameObject);
		return lAsset;
	}

	/// <summary>The same, with its children made by pBuild.</summary>
	static T Asset<T>(string pPath, Action<T> pBuild) where T : Component
	{
		T lAsset = Asset<T>(pPath);
		pBuild(lAsset);
		return lAsset;
	}

	/// <summary>A layer matrix allowing its layers on every track listed, as one track set.</summary>
	public static void Matrix(string pPath, string[] pTracks, string[] pLayers)
	{
		TrackLayerMatrixData lMatrix = SceneObjects.Prefab<TrackLayerMatrixData>(ResourceMan.ResMan.PrettyAssetName(pPath));
		lMatrix.AddTrackSet(new TrackLayerMatrixData.TrackSetEntry { name = "All", tracks = new List<string>(pTracks) });
		foreach (string lLayer in pLayers)
		{
			lMatrix.AddLayer(lLayer);
			lMatrix.layers[lMatrix.layers.Count - 1].enabled[0] = true;
		}
		Add(pPath, lMatrix.gameObject);
	}

	/// <summary>
	/// The builder data on pHolder: its track set with pInstances pooled nodes per track, and the
	/// four layer matrices, each allowing its layers on every track.
	/// </summary>
	public static TrackBuilderData BuilderData(GameObject pHolder, string[] pTracks, int pInstances, string[] pLaneItems, string[] pBaseMeshes, string[] pDecorations, string[] pBoostLayers)
	{
		TrackSet lSet = SceneObjects.Add<TrackSet>(pHolder, "entries", pTracks.Select(t => new TrackPrefabInfo { trackPrefabPath = t, instances = pInstances }).ToList());
		TrackBuilderData lData = SceneObjects.Add<TrackBuilderData>(pHolder, "trackSet", lSet,
			"laneitemMatrixPath", "Prefabs/Layer Matrices/LaneItems.layermatrix.prefab",
			"boostLayerMatrixPath", "Prefabs/Layer Matrices/BoostLayers.layermatrix.prefab",
			"baseMeshMatrixPath", "Prefabs/Layer Matrices/BaseMeshes.layermatrix.prefab",
			"decorationMatrixPath", "Prefabs/Layer Matrices/Decorations.layermatrix.prefab");
		Matrix(lData.laneitemMatrixPath, pTracks, pLaneItems);
		Matrix(lData.boostLayerMatrixPath, pTracks, pBoostLayers);
		Matrix(lData.baseMeshMatrixPath, pTracks, pBaseMeshes);
		Matrix(lData.decorationMatrixPath, pTracks, pDecorations);
		return lData;
	}
}
