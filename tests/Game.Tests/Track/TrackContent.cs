using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Track content built in code the way the authored prefabs hold it: straight layouts of splines,
/// track pieces on them, layers of track objects, the layer matrices and the builder data, given to
/// Resources under one theme so that the track system loads them through ResMan.
/// </summary>
static class TrackContent
{
	public const string kTheme = "Day";
	public const string kLaneItems = "Matrices/LaneItems.layermatrix.prefab";
	public const string kBoost = "Matrices/Boost.layermatrix.prefab";
	public const string kBaseMeshes = "Matrices/BaseMeshes.layermatrix.prefab";
	public const string kDecorations = "Matrices/Decorations.layermatrix.prefab";

	public static ResourceMan.Context context;
	static List<string> s_Files;
	static TrackRefBase s_Layout;

	/// <summary>
	/// A fresh run scene (player, pickups and the rest, see RunScene) for the track system to
	/// work in, with an empty theme to add track content to.
	/// </summary>
	public static RunScene Reset()
	{
		RunScene lScene = RunScene.Create();
		context = new ResourceMan.Context(kTheme);
		s_Files = new List<string>();
		ResourceMan.ResMan.Instance = new ResourceMan.ResMan(false);
		typeof(StaticTrackServiceProvider).GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		return lScene;
	}

	/// <summary>
	/// Lists pPath in the theme and lets Resources hand out pAsset for it.
	/// </summary>
	public static void Add(string pPath, Object pAsset)
	{
		Resources.Add(kTheme + "/" + pPath.Substring(0, pPath.LastIndexOf('.')), pAsset);
		s_Files.Add(pPath);
		Resources.Add(kTheme + "/" + ResourceMan.ResMan.kIndexName, new TextAsset(string.Join("\n", s_Files)));
		ResourceMan.ResMan.Instance.LoadThemeIndex(kTheme);
	}

	/// <summary>
	/// A straight layout pLength long: the centre spline "Align" and the lanes "Lane0" to "Lane2"
	/// at x -3, 0 and 3, each with one control point at either end.
	/// </summary>
	public static TrackRefBase Layout(string pName, float pLength)
	{
		TrackRefBase lLayout = EngineLoop.CreatePrefab(pName).AddComponent<TrackRefBase>();
		TrackRefConnectionPoint lIn = new TrackRefConnectionPoint();
		TrackRefConnectionPoint lOut = new TrackRefConnectionPoint();
		TrackRefSpline lAlign = Spline(lLayout.transform, "Align", 0f, pLength);
		lIn.alignmentSplineCP = lAlign.ControlPoints[0];
		lOut.alignmentSplineCP = lAlign.ControlPoints[1];
		for (int i = 0; i < 3; i++)
		{
			TrackRefSpline lLane = Spline(lLayout.transform, "Lane" + i, (i - 1) * 3f, pLength);
			lIn.laneCPs.Add(lLane.ControlPoints[0]);
			lOut.laneCPs.Add(lLane.ControlPoints[1]);
		}
		lLayout.inputs.Add(lIn);
		lLayout.outputs.Add(lOut);
		s_Layout = lLayout;
		return lLayout;
	}

	static TrackRefSpline Spline(Transform pParent, string pName, float pX, float pLength)
	{
		TrackRefSpline lSpline = new GameObject(pName).AddComponent<TrackRefSpline>();
		lSpline.transform.SetParent(pParent, false);
		lSpline.Add(null).Position = new Vector3(pX, 0f, 0f);
		lSpline.Add(null).Position = new Vector3(pX, 0f, pLength);
		return lSpline;
	}

	public static StaticTrack Track(string pPath, TrackRefBase pLayout, TrackCategory pCategories)
	{
		StaticTrack lTrack = EngineLoop.CreatePrefab(ResourceMan.ResMan.PrettyAssetName(pPath)).AddComponent<StaticTrack>();
		lTrack.reference = pLayout;
		lTrack.categories = pCategories;
		Add(pPath, lTrack.gameObject);
		return lTrack;
	}

	/// <summary>
	/// A layer on pLayout with one configuration for every speed, holding pData.
	/// </summary>
	public static GameTrackLayer Layer(string pPath, TrackRefBase pLayout, LayerCategory pCategories, params TrackObjectData[] pData)
	{
		GameTrackLayer lLayer = EngineLoop.CreatePrefab(ResourceMan.ResMan.PrettyAssetName(pPath)).AddComponent<GameTrackLayer>();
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
		T lData = new GameObject(typeof(T).Name).AddComponent<T>();
		lData.splineName = pSpline;
		lData.layerSplineDist = pDistance;
		lData.transform.localPosition = new Vector3(0f, 0f, pDistance);
		lData.modelBoundsMinZ = -1f;
		lData.modelBoundsMaxZ = 1f;
		lData.modelPrefabPath = pModel;
		lData.collisionPrefabPath = pCollision;
		return lData;
	}

	/// <summary>
	/// A model or collision prefab: a GameObject with component T, registered at pPath.
	/// </summary>
	public static T Asset<T>(string pPath) where T : Component
	{
		T lAsset = EngineLoop.CreatePrefab(ResourceMan.ResMan.PrettyAssetName(pPath)).AddComponent<T>();
		Add(pPath, lAsset.gameObject);
		return lAsset;
	}

	/// <summary>
	/// The four layer matrices, each allowing its layers on every track listed (an empty
	/// decoration and boost layer on the last layout made), and the builder data naming them with
	/// pInstances pooled nodes per track.
	/// </summary>
	public static TrackBuilderData BuilderData(string[] pTracks, int pInstances, string[] pLaneItems, string[] pBaseMeshes)
	{
		const string lDecoration = "Prefabs/Track Layers/Decorations/Empty.prefab";
		const string lBoost = "Prefabs/Track Layers/Boost/Empty.prefab";
		Layer(lDecoration, s_Layout, 0);
		Layer(lBoost, s_Layout, 0);
		Matrix(kLaneItems, pTracks, pLaneItems);
		Matrix(kBaseMeshes, pTracks, pBaseMeshes);
		Matrix(kDecorations, pTracks, new[] { lDecoration });
		Matrix(kBoost, pTracks, new[] { lBoost });

		GameObject lObject = new GameObject("TrackBuilderData");
		TrackSet lSet = lObject.AddComponent<TrackSet>();
		lSet.entries = new List<TrackPrefabInfo>();
		foreach (string lTrack in pTracks)
		{
			lSet.entries.Add(new TrackPrefabInfo { trackPrefabPath = lTrack, instances = pInstances });
		}
		TrackBuilderData lData = lObject.AddComponent<TrackBuilderData>();
		lData.trackSet = lSet;
		lData.laneitemMatrixPath = kLaneItems;
		lData.boostLayerMatrixPath = kBoost;
		lData.baseMeshMatrixPath = kBaseMeshes;
		lData.decorationMatrixPath = kDecorations;
		return lData;
	}

	static void Matrix(string pPath, string[] pTracks, string[] pLayers)
	{
		TrackLayerMatrixData lMatrix = EngineLoop.CreatePrefab(ResourceMan.ResMan.PrettyAssetName(pPath)).AddComponent<TrackLayerMatrixData>();
		lMatrix.AddTrackSet(new TrackLayerMatrixData.TrackSetEntry { name = "All", tracks = new List<string>(pTracks) });
		foreach (string lLayer in pLayers)
		{
			lMatrix.AddLayer(lLayer);
			lMatrix.layers[lMatrix.layers.Count - 1].enabled[0] = true;
		}
		Add(pPath, lMatrix.gameObject);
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

	public static void AssertNear(Vector3 pExpected, Vector3 pActual)
	{
		Xunit.Assert.True((pExpected - pActual).magnitude < 0.001f, "Expected " + pExpected + " but was " + pActual);
	}
}
