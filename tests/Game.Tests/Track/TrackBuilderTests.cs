/*
 * Builds a single straight track with Rocks, Walls and Ground layers and checks the track builder.
 * The tests cover pooling tracks and the assets and views its layers need, planning queue entries
 * with QueueConstructor, linking and placing added tracks, streaming object views in and out as
 * the player distance changes, and logging layers that fail validation. BuildStraightTrack resets
 * TrackContent and registers every asset. Before building, it gives the breakable rock model its
 * original and broken children and gives the collision a BoxCollider, so the finished builder
 * already holds what the views instantiate.
 */
using System.Collections.Generic;
using BrivaRo.Random;
using UnityEngine;
using Xunit;

public class TrackBuilderTests
{
	const string kStraight = "Prefabs/Track Prefabs/Straight.prefab";
	const string kRocks = "Prefabs/Track Layers/LaneItems/Rocks.prefab";
	const string kWalls = "Prefabs/Track Layers/LaneItems/Walls.prefab";
	const string kGround = "Prefabs/Track Layers/BaseMeshes/Ground.prefab";
	const string kChicane = "Prefabs/Track Layers/LaneItems/ChicaneLeft.prefab";
	const string kRock = "Prefabs/Obstacles/Rock.model.prefab";
	const string kRockCollision = "Prefabs/Obstacles/Rock.collision.prefab";

	/// <summary>
	/// One straight track 50 long, a ground layer and two lane item layers: Rocks with a breakable
	/// rock in the middle lane at 20, Walls with one at 40.
	/// </summary>
	static TrackBuilder BuildStraightTrack(int pInstances = 4)
	{
		TrackContent.Reset();
		TrackRefBase lLayout = TrackContent.Layout("Straight Layout", 50f);
		TrackContent.Track(kStraight, lLayout, TrackCategory.Random);
		// Rocks places its breakable in Lane1 at 20 along the layout, and Walls at 40, which
		// becomes 90 once its track is the second one, placed at 50.
		TrackContent.Layer(kRocks, lLayout, 0, TrackContent.Data<BreakableObjectData>("Lane1", 20f, kRock, kRockCollision));
		TrackContent.Layer(kWalls, lLayout, 0, TrackContent.Data<BreakableObjectData>("Lane1", 40f, kRock, kRockCollision));
		TrackContent.Layer(kGround, lLayout, 0);
		BreakableObjectModel lRock = TrackContent.Asset<BreakableObjectModel>(kRock);
		// original and broken are children of the model transform, so they move with it.
		lRock.original = new GameObject("Original");
		lRock.original.transform.SetParent(lRock.transform, false);
		lRock.broken = new GameObject("Broken");
		lRock.broken.transform.SetParent(lRock.transform, false);
		BreakableObjectCollision lCollision = TrackContent.Asset<BreakableObjectCollision>(kRockCollision);
		lCollision.gameObject.AddComponent<BoxCollider>();
		// pInstances sets how many copies of each track are pooled.
		return TrackContent.Build(TrackContent.BuilderData(new[] { kStraight }, pInstances, new[] { kRocks, kWalls }, new[] { kGround }));
	}

	[Fact]
	public void BuildPoolsTheTracksAndSizesTheAssetAndViewPools()
	{
		TrackBuilder lBuilder = BuildStraightTrack();

		TrackNodePool lPool;
		Assert.True(lBuilder.TryGetPool(kStraight, out lPool));
		Assert.Equal(4, lPool.count);
		// approxTrackLength comes from the 50-long layout.
		Assert.Equal(50f, lPool.approxTrackLength, 3);
		Assert.True(lBuilder.IsAssetThemeLoaded(TrackContent.context));
		AssetPool lViews;
		// The object pool is keyed by view type, here the breakable object view.
		Assert.True(lBuilder.layerObjectPools.TryGetAssetPool(typeof(BreakableObjectTrackView), out lViews));
		AssetToken lRock;
		// The model asset is taken by its path within the theme context.
		Assert.True(lBuilder.layerAssetPools.TryTakeAsset(kRock, TrackContent.context, out lRock));
		Assert.NotNull(lRock.GetCachedComponent<BreakableObjectModel>());
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void QueueConstructorPlansTracksToReachADistance()
	{
		TrackBuilder lBuilder = BuildStraightTrack();
		// 16 is the cyclic queue's capacity, the same value passed to QueueConstructor.
		CyclicQueue<TrackQueueItem> lQueue = new CyclicQueue<TrackQueueItem>(16);
		int lAdded = 0;
		FFRandom128 lRandom = new FFRandom128();
		lRandom.ReSeed(new[] { 1, 2, 3, 4 });

		// Asks for 120 of track from the Random category, with lane items and base meshes. Whole
		// 50-long tracks are added until 120 is reached, so three tracks give 150.
		float lLength = new QueueConstructor(16, 0).EnqueueTracks(ref lQueue, ref lAdded, lRandom, lBuilder, TrackContent.context, 120f, -1, TrackCategory.Random, 0, QueueConstructor.LayerType.LaneItems | QueueConstructor.LayerType.BaseMeshes);

		Assert.Equal(150f, lLength, 3);
		Assert.Equal(3, lAdded);
		Assert.Equal(3, lQueue.count);
		for (int i = 0; i < 3; i++)
		{
			Assert.Equal(kStraight, lQueue[i].trackPrefabPath);
			Assert.Equal(kGround, lQueue[i].baseMesh);
			Assert.Contains(lQueue[i].laneitem, new[] { kRocks, kWalls });
		}
		// Every lane item is used once before any repeats.
		Assert.NotEqual(lQueue[0].laneitem, lQueue[1].laneitem);
	}

	[Fact]
	public void TrackBuilderBuildsSectionsAndStreamsViewsInRangeAsThePlayerAdvances()
	{
		TrackBuilder lBuilder = BuildStraightTrack();
		// Tracks are added in order: the second becomes the first's child and is placed where the
		// first ends.
		TrackNode lFirst = lBuilder.AddTrack(new TrackQueueItem { trackPrefabPath = kStraight, laneitem = kRocks, baseMesh = kGround, themeContext = TrackContent.context, speed = 10f });
		TrackNode lSecond = lBuilder.AddTrack(new TrackQueueItem { trackPrefabPath = kStraight, laneitem = kWalls, baseMesh = kGround, themeContext = TrackContent.context, speed = 10f });

		Assert.Same(lSecond, lFirst.childNodes[0]);
		TrackContent.AssertNear(new Vector3(0f, 0f, 50f), lSecond.transform.position);
		// The first track's output connection points at the second track's input connection.
		Assert.Same(lSecond.trackInstance.inputConnections[0], lFirst.trackInstance.outputConnections[0].other);

		// The player at the start: the rock at 20 is within the view range (30 ahead) and the asset
		// range (20 ahead), the wall at 90 within neither.
		lFirst.UpdateNodeTree(0f, lBuilder.objectRangeAhead, lBuilder.objectRangeBehind, lBuilder.assetRangeAhead, lBuilder.assetRangeBehind);
		// Each lane item layer here holds one breakable, so its view is index 0.
		TrackNodeLayerMgr lRocks = lFirst.GetLayerMgr(TrackNode.LayerMgrId.LaneItem);
		TrackNodeLayerMgr lWalls = lSecond.GetLayerMgr(TrackNode.LayerMgrId.LaneItem);
		Assert.True(lRocks.IsTrackViewActive(0));
		Assert.False(lWalls.IsTrackViewActive(0));
		BreakableObjectTrackView lRock = (BreakableObjectTrackView)lRocks.GetTrackView(0);
		// The view sits at the rock's layout position, 20 along the first track.
		TrackContent.AssertNear(new Vector3(0f, 0f, 20f), lRock.transform.position);
		Assert.NotNull(lRock.GetComponentInChildren<BreakableObjectModel>());

		// At 70 the rock is 50 behind (out of range) and the wall 20 ahead.
		lFirst.UpdateNodeTree(70f, lBuilder.objectRangeAhead, lBuilder.objectRangeBehind, lBuilder.assetRangeAhead, lBuilder.assetRangeBehind);
		// At 70 the rock is 50 behind and out of range, while the wall is 20 ahead.
		Assert.False(lRocks.IsTrackViewActive(0));
		Assert.True(lWalls.IsTrackViewActive(0));
		// The wall's 40 plus the second track's start at 50 gives 90.
		TrackContent.AssertNear(new Vector3(0f, 0f, 90f), lWalls.GetTrackView(0).transform.position);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void LayerLoadLogsLayersThatFailValidationAndStillLoadsThem()
	{
		TrackContent.Reset();
		TrackRefBase lLayout = TrackContent.Layout("Straight Layout", 50f);
		TrackContent.Track(kStraight, lLayout, TrackCategory.Random);
		TrackContent.Layer(kRocks, lLayout, 0);
		// A left chicane without LayerCategory.RequiresBendLeft, and walls only up to 20 of the
		// player's speeds 12 to 30.
		TrackContent.Layer(kChicane, lLayout, 0);
		// Only the walls' first configuration is capped, at maxSpeed 20, leaving higher player
		// speeds without a config.
		TrackContent.Layer(kWalls, lLayout, 0).GetConfiguration(0).maxSpeed = 20f;
		TrackContent.Layer(kGround, lLayout, 0);

		// The two failures appear as logged errors containing ValidationException, and building
		// still completes.
		TrackBuilder lBuilder = TrackContent.Build(TrackContent.BuilderData(new[] { kStraight }, 2, new[] { kRocks, kChicane, kWalls }, new[] { kGround }));

		List<string> lErrors = EngineLoop.Errors.FindAll(e => e.Contains("ValidationException"));
		Assert.Equal(2, lErrors.Count);
		Assert.Contains(lErrors, e => e.Contains("RequiresBendLeft: ChicaneLeft"));
		// The speed named in the message is just above the 20 cap.
		Assert.Contains(lErrors, e => e.Contains("no config for speed: 20.1"));
		TrackLayerMatrix lMatrix = lBuilder.themedLayerMatrices.GetMatrixWithContext(TrackContent.context, ThemedLayerMatrices.MatrixLayer.Laneitems);
		// All three layers are in the lane item matrix, the two failing ones included.
		Assert.True(lMatrix.HasMeta(kRocks) && lMatrix.HasMeta(kChicane) && lMatrix.HasMeta(kWalls));
	}
}
