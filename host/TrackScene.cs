using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The track the RaceTrack scene's GameController builds from: the EndlessTrackController prefab
/// with its inspector values, and the track pieces and layers of theme "Day" that ResMan loads,
/// handed to Resources as the project's prefabs would be. Art is blank.
/// </summary>
public static class TrackScene
{
	public const string kTheme = "Day";
	const string kStraight = "Prefabs/Track Prefabs/Straight.prefab";
	const string kWall = "Prefabs/Track Objects/Wall.collision.prefab";
	const string kCoin = "Prefabs/Pickups/CoinSmall.prefab";
	const float kLength = 50f;
	const float kLaneWidth = 2f;
	static readonly List<string> s_Files = new List<string>();
	static DynamicTrackRef s_Layout;

	/// <summary>The track list the tutorial run plays (GameController.tutorialTrackList), made with the controller.</summary>
	public static TrackSectionListData TutorialTrackList { get; private set; }

	public static EndlessTrackController CreateControllerPrefab()
	{
		s_Files.Clear();
		GameObject lPrefab = EngineLoop.CreatePrefab("EndlessTrackController");
		Add(kStraight, StraightTrack());
		TrackSet lSet = SceneObjects.Add<TrackSet>(lPrefab);
		lSet.entries = new List<TrackPrefabInfo> { new TrackPrefabInfo { trackPrefabPath = kStraight, instances = 6 } };
		TrackBuilderData lData = SceneObjects.Add<TrackBuilderData>(lPrefab);
		lData.trackSet = lSet;
		Add(kWall, Wall());
		Add(kCoin, SceneObjects.Prefab<CoinPickup>("Coin", "ModelType", ScriptableObject.CreateInstance<CoinSmallPickup>()).gameObject);
		string lTutorial = Tutorial();
		TutorialTrackList = SceneObjects.Prefab<TrackSectionListData>("TutorialTrackList",
			"sections", new[] { new TrackSectionData { name = "Tutorial", laneItems = new[] { lTutorial } } });
		lData.laneitemMatrixPath = Matrix("LaneItems", new[] { lTutorial }.Concat(Layers("Spacer", LayerCategory.TrackSpacer, false)).Concat(Layers("Run", LayerCategory.None, true)).ToArray());
		lData.boostLayerMatrixPath = Matrix("BoostLayers");
		lData.baseMeshMatrixPath = Matrix("BaseMesh", Layer("Ground", LayerCategory.None));
		lData.decorationMatrixPath = Matrix("Decoration");
		EndlessTrackController lController = SceneObjects.Add<EndlessTrackController>(lPrefab);
		lController.builderData = lData;
		lController.timeSpeedCurve.speedOverTime = AnimationCurve.Linear(0f, 12f, 120f, 20f);
		lController.zoneDimensions = new List<ZoneDimensions> { new ZoneDimensions { approxZoneLength = 500f } };
		Resources.Add(kTheme + "/" + ResourceMan.ResMan.kIndexName, new TextAsset(string.Join("\n", s_Files)));
		return lController;
	}

	/// <summary>A layer matrix with the straight piece as its one track set and the layers enabled on it.</summary>
	static string Matrix(string pName, params string[] pLayers)
	{
		string lPath = "Prefabs/Layer Matrices/" + pName + ".layermatrix.prefab";
		TrackLayerMatrixData lMatrix = SceneObjects.Prefab<TrackLayerMatrixData>(pName);
		lMatrix.AddTrackSet(new TrackLayerMatrixData.TrackSetEntry { name = "Straight", tracks = new List<string> { kStraight } });
		foreach (string lLayer in pLayers)
		{
			lMatrix.layers.Add(new TrackLayerMatrixData.LayerEntry { trackLayerPath = lLayer, enabled = new List<bool> { true } });
		}
		Add(lPath, lMatrix.gameObject);
		return lPath;
	}

	/// <summary>
	/// Ten layers of a kind: a zone of ten pieces takes a different one for each piece, as the queue
	/// wants.
	/// </summary>
	static string[] Layers(string pName, LayerCategory pCategories, bool pWall)
	{
		string[] lPaths = new string[10];
		for (int i = 0; i < lPaths.Length; i++)
		{
			GameTrackLayer lLayer = Layer(pName + i, pCategories, out lPaths[i]);
			if (pWall)
			{
				PickupPathData lCoins = Data<PickupPathData>(lLayer, "Alignment", 5f);
				lCoins.modelPrefabPath = kCoin;
				lCoins.zoneLength = 15f;
				lCoins.spacing = 3f;
				Data<TrackObjectData>(lLayer, "Alignment", kLength / 2f).collisionPrefabPath = kWall;
			}
		}
		return lPaths;
	}

	/// <summary>The tutorial's lane items: the trigger at which the tutorial ends, half way along.</summary>
	static string Tutorial()
	{
		string lPath;
		GameTrackLayer lLayer = Layer("Tutorial", LayerCategory.Tutorial, out lPath);
		TriggerObjectData lEnd = Data<TriggerObjectData>(lLayer, "Alignment", kLength / 2f);
		lEnd.layer = 14;
		lEnd.tag = "Trigger_Tutorial";
		lEnd.triggerName = "Tutorial_End";
		return lPath;
	}

	/// <summary>A wall across the middle lane (the alignment spline runs down its middle) that the player cannot get past: its collision prefab.</summary>
	static GameObject Wall()
	{
		GameObject lWall = EngineLoop.CreatePrefab("Wall");
		SceneObjects.Add<TrackObjectCollision>(lWall);
		BoxCollider lBox = SceneObjects.Add<BoxCollider>("Wall", lWall.transform);
		lBox.gameObject.layer = (int)GameController.GameLayers.Obstacle;
		lBox.gameObject.tag = "ObstacleIndestructable";
		lBox.center = new Vector3(0f, 1f, 0f);
		lBox.size = new Vector3(1.5f, 2f, 0.5f);
		return lWall;
	}

	/// <summary>A track object of the layer, on the named spline of the layout at a distance along it.</summary>
	static T Data<T>(GameTrackLayer pLayer, string pSpline, float pDistance) where T : TrackObjectData
	{
		T lData = SceneObjects.Add<T>(typeof(T).Name, pLayer.trackObjects);
		lData.splineName = pSpline;
		lData.layerSplineDist = pDistance;
		lData.modelBoundsMinZ = pDistance - 1f;
		lData.modelBoundsMaxZ = pDistance + 1f;
		return lData;
	}

	static string Layer(string pName, LayerCategory pCategories)
	{
		string lPath;
		Layer(pName, pCategories, out lPath);
		return lPath;
	}

	/// <summary>A layer laid on the straight piece's layout, for any speed.</summary>
	static GameTrackLayer Layer(string pName, LayerCategory pCategories, out string pPath)
	{
		string lPath = "Prefabs/Track Layers/" + pName + ".prefab";
		pPath = lPath;
		GameTrackLayer lLayer = SceneObjects.Prefab<GameTrackLayer>(pName);
		lLayer.categoryFlags = pCategories;
		SceneObjects.Set(lLayer, "_refTrack", s_Layout);
		SceneObjects.Set(lLayer, "configurations", new List<TrackLayer.Configuration> { new TrackLayer.Configuration { name = "Any", minSpeed = 0f, maxSpeed = 1000f } });
		Add(lPath, lLayer.gameObject);
		return lLayer;
	}

	/// <summary>An asset of the theme: ResMan finds it through the theme's index, then loads it from Resources.</summary>
	static void Add(string pResManPath, UnityEngine.Object pAsset)
	{
		s_Files.Add(pResManPath);
		Resources.Add(kTheme + "/" + pResManPath.Substring(0, pResManPath.LastIndexOf('.')), pAsset);
	}

	/// <summary>
	/// A straight piece kLength long: its layout has an alignment spline down the middle and three
	/// lanes beside it, each with one control point at either end, joined at the input and output.
	/// </summary>
	static GameObject StraightTrack()
	{
		GameObject lLayoutObject = EngineLoop.CreatePrefab("StraightLayout");
		DynamicTrackRef lLayout = SceneObjects.Add<DynamicTrackRef>(lLayoutObject);
		s_Layout = lLayout;
		TrackRefConnectionPoint lInput = new TrackRefConnectionPoint();
		TrackRefConnectionPoint lOutput = new TrackRefConnectionPoint();
		lLayout.alignmentSpline = Spline(lLayoutObject.transform, "Alignment", 0f, lInput, lOutput, true);
		for (int i = 0; i < 3; i++)
		{
			Spline(lLayoutObject.transform, "Lane" + i, (i - 1) * kLaneWidth, lInput, lOutput, false);
		}
		lLayout.inputs.Add(lInput);
		lLayout.outputs.Add(lOutput);

		GameObject lTrackObject = EngineLoop.CreatePrefab("Straight");
		DynamicTrack lTrack = SceneObjects.Add<DynamicTrack>(lTrackObject);
		lTrack.reference = lLayout;
		lTrack.categories = TrackCategory.Start | TrackCategory.Random;
		return lTrackObject;
	}

	static TrackRefSpline Spline(Transform pLayout, string pName, float pX, TrackRefConnectionPoint pInput, TrackRefConnectionPoint pOutput, bool pAlignment)
	{
		GameObject lObject = new GameObject(pName);
		lObject.transform.SetParent(pLayout, false);
		TrackRefSpline lSpline = SceneObjects.Add<TrackRefSpline>(lObject);
		CurvySplineSegment lStart = lSpline.Add(null);
		lStart.transform.localPosition = new Vector3(pX, 0f, 0f);
		CurvySplineSegment lEnd = lSpline.Add(null);
		lEnd.transform.localPosition = new Vector3(pX, 0f, kLength);
		if (pAlignment)
		{
			pInput.alignmentSplineCP = lStart;
			pOutput.alignmentSplineCP = lEnd;
		}
		else
		{
			pInput.laneCPs.Add(lStart);
			pOutput.laneCPs.Add(lEnd);
		}
		return lSpline;
	}
}
