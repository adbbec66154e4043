/*
 * Builds small straight tracks through TrackContent and then drives the track builder, queue
 * constructor, spline walker, lane follower and layer managers directly, checking the results
 * against positions traced from the 50-long layouts. Those layouts have lanes at x -3, 0 and 3.
 * Each test begins with TrackContent.Reset, so the theme holds only what that test adds. Item
 * supplies queue items for the straight piece under the test's context. kFar is passed as every
 * range to UpdateNodeTree, so each object on a node gets its view.
 */
using System.Collections.Generic;
using BrivaRo.Random;
using UnityEngine;
using Xunit;

public class TrackRulesTests
{
	const string kStraight = "Prefabs/Track Prefabs/Straight.prefab";
	const string kItems = "Prefabs/Track Layers/LaneItems/Items.prefab";
	const string kGround = "Prefabs/Track Layers/BaseMeshes/Ground.prefab";
	const float kFar = 1000f;

	/// <summary>
	/// Speed 10 keeps the default item below the 15 where the configuration test switches layers;
	/// that test raises its own item to 18.
	/// </summary>
	static TrackQueueItem Item(string pLaneItem = kItems)
	{
		return new TrackQueueItem { trackPrefabPath = kStraight, laneitem = pLaneItem, baseMesh = kGround, themeContext = TrackContent.context, speed = 10f };
	}

	[Fact]
	public void ThemeWithoutLayerMatricesIsRefused()
	{
		TrackContent.Reset();
		TrackNode lNode = TrackContent.Section(50f);
		TrackBuilder lBuilder = lNode.GetComponentInParent<TrackBuilder>();
		// Nothing was added under "Night", so the builder has no layer matrices for it.
		ResourceMan.Context lNight = new ResourceMan.Context("Night");
		CyclicQueue<TrackQueueItem> lQueue = new CyclicQueue<TrackQueueItem>(4);
		int lAdded = 0;

		// AddTrack returns null for the unknown context, and so does EnqueueTracks with nothing
		// queued and a length of 0. Only the node from Section stays active.
		Assert.Null(lBuilder.AddTrack(new TrackQueueItem { trackPrefabPath = kStraight, themeContext = lNight }));
		// The random source is seeded, so any choice the constructor makes repeats from run to
		// run.
		Assert.Equal(0f, new QueueConstructor(4, 0).EnqueueTracks(ref lQueue, ref lAdded, new FFSystemRandom(new System.Random(1)), lBuilder, lNight, 100f));
		Assert.Equal(0, lQueue.count);
		Assert.Single(lBuilder.activeTracks);
	}

	[Fact]
	public void LaneItemsThatNoTrackCanTakeQueueNothing()
	{
		TrackContent.Reset();
		TrackNode lNode = TrackContent.Section(50f);
		CyclicQueue<TrackQueueItem> lQueue = new CyclicQueue<TrackQueueItem>(4);
		int lAdded = 0;

		// Section registers its only track under TrackCategory.Random, so asking for
		// TrackCategory.Start finds no track. Nothing is added and the queued length is 0.
		float lLength = new QueueConstructor(4, 0).EnqueueTracks(ref lQueue, ref lAdded, new FFSystemRandom(new System.Random(1)), lNode.GetComponentInParent<TrackBuilder>(), TrackContent.context, 100f, -1, TrackCategory.Start, 0, QueueConstructor.LayerType.LaneItems);

		Assert.Equal(0f, lLength);
		Assert.Equal(0, lAdded);
		Assert.Equal(0, lQueue.count);
	}

	[Fact]
	public void SplineWalkCarriesOnIntoTheConnectedSectionAndStopsWhereTheTrackEnds()
	{
		TrackContent.Reset();
		TrackNode lFirst = TrackContent.Section(50f);
		// The second piece is joined after the first, so its lanes begin at z 50.
		TrackNode lSecond = lFirst.GetComponentInParent<TrackBuilder>().AddTrack(Item());
		TrackRefSpline lFirstLane = (TrackRefSpline)lFirst.trackInstance.FindSpline("Lane1");
		TrackRefSpline lSecondLane = (TrackRefSpline)lSecond.trackInstance.FindSpline("Lane1");
		TrackRefSpline lSpline;
		float lDistance;

		// 40 + 30 = 70 overruns the first lane's 50 by 20, so the walk ends 20 into the second
		// lane with nothing left over.
		Assert.Equal(0f, TrackSplineWalker.WalkSpline(lFirstLane, 40f, 30f, out lSpline, out lDistance));
		Assert.Same(lSecondLane, lSpline);
		Assert.Equal(20f, lDistance, 3);
		// 10 - 30 = -20 runs back past the second lane's start, landing 30 along the first lane
		// (50 - 20).
		Assert.Equal(0f, TrackSplineWalker.WalkSpline(lSecondLane, 10f, -30f, out lSpline, out lDistance));
		Assert.Same(lFirstLane, lSpline);
		Assert.Equal(30f, lDistance, 3);
		// 45 + 20 = 65, but nothing follows the second piece, so the walk stops at its end (50)
		// and returns the 15 it could not travel.
		Assert.Equal(15f, TrackSplineWalker.WalkSpline(lSecondLane, 45f, 20f, out lSpline, out lDistance), 3);
		Assert.Same(lSecondLane, lSpline);
		Assert.Equal(50f, lDistance, 3);
		// 20 along the second piece's middle lane is world z 50 + 20 = 70 at x 0.
		TrackContent.AssertNear(new Vector3(0f, 0f, 70f), lSpline.GetCachedFromTrack().InterpolateFast(lSpline.GetCachedFromTrack().DistanceToTF(20f)));
	}

	/// <summary>
	/// A follower of Lane2 of a built straight track whose layout also holds a ramp through pRamp,
	/// Lane2's end joined to the ramp's point pJoin.
	/// </summary>
	static TrackLane RampFollower(int pJoin, params Vector3[] pRamp)
	{
		TrackContent.Reset();
		TrackRefBase lLayout = TrackContent.Layout("Ramp Layout", 50f);
		// The ramp is a child of the layout, so it is built into the same track instance as the
		// lanes.
		TrackRefSpline lRamp = SceneBuilder.Add<TrackRefSpline>("Ramp", lLayout.transform);
		foreach (Vector3 lPoint in pRamp)
		{
			lRamp.Add(null).Position = lPoint;
		}
		// ConnectTo joins Lane2's control point 1 to the ramp; that is the join the follower
		// crosses.
		lLayout.transform.Find("Lane2").GetComponent<TrackRefSpline>().ControlPoints[1].ConnectTo(lRamp.ControlPoints[pJoin], 1);
		TrackContent.Track(kStraight, lLayout, TrackCategory.Random);
		TrackContent.Layer(kItems, lLayout, 0);
		TrackContent.Layer(kGround, lLayout, 0);
		// The node is the first one added, so it sits at the origin and layout coordinates equal
		// world coordinates.
		TrackNode lNode = TrackContent.Build(TrackContent.BuilderData(new[] { kStraight }, 2, new[] { kItems }, new[] { kGround })).AddTrack(Item());
		// The follower gets the built instance's Lane2 (x 3), not the layout's spline.
		return new TrackLane { lane = (TrackRefSpline)lNode.trackInstance.FindSpline("Lane2") };
	}

	[Fact]
	public void LaneFollowerCarriesOnIntoTheLaneItsEndIsConnectedTo()
	{
		// The ramp starts at Lane2's end (z 50) and runs straight on to z 80.
		TrackLane lLane = RampFollower(0, new Vector3(3f, 0f, 50f), new Vector3(3f, 0f, 80f));
		TrackNode lNode = lLane.GetTrackNode();

		lLane.AdvancePosition(40f);
		TrackContent.AssertNear(new Vector3(3f, 0f, 40f), lLane.GetPosition());
		// Looking 15 ahead reaches 5 into the ramp.
		TrackContent.AssertNear(new Vector3(3f, 0f, 55f), lLane.GetPosition(15f));

		// 40 + 20 = 60 is 10 past Lane2's end, so the follower is now 10 along the ramp, at z 60.
		lLane.AdvancePosition(20f);
		Assert.Equal("Ramp", lLane.lane.name);
		TrackContent.AssertNear(new Vector3(3f, 0f, 60f), lLane.GetPosition());
		// The ramp belongs to the same track instance, so the node is unchanged.
		Assert.Same(lNode, lLane.GetTrackNode());
		// The point lies 0.5 off the ramp; it projects onto the ramp at z 72.
		lLane.UpdateClosestPosition(new Vector3(3.5f, 0f, 72f));
		TrackContent.AssertNear(new Vector3(3f, 0f, 72f), lLane.GetPosition());
		// 72 + 30 = 102 exceeds the ramp's end at 80, so the position stops there.
		lLane.AdvancePosition(30f);
		TrackContent.AssertNear(new Vector3(3f, 0f, 80f), lLane.GetPosition());
	}

	[Fact]
	public void LaneFollowerSnapsOntoALaneJoinedPartWayAlongIt()
	{
		// Here the ramp passes through z 50 at its middle point, so Lane2 joins it part way along.
		TrackLane lLane = RampFollower(1, new Vector3(3f, 0f, 30f), new Vector3(3f, 0f, 50f), new Vector3(3f, 0f, 80f));
		lLane.AdvancePosition(50f);

		// After advancing to Lane2's end, the closest point switches the follower onto the ramp.
		// lanePosition is then measured along the ramp's baked spline.
		lLane.UpdateClosestPosition(new Vector3(3.5f, 0f, 72f));

		Assert.Equal("Ramp", lLane.lane.name);
		TrackContent.AssertNear(new Vector3(3f, 0f, 72f), lLane.laneBaked.InterpolateFast(lLane.lanePosition));
	}

	[Fact]
	public void NodesBehindTheCurrentOneAreCulledBackToTheirPool()
	{
		TrackContent.Reset();
		TrackNode lFirst = TrackContent.Section(50f);
		TrackBuilder lBuilder = lFirst.GetComponentInParent<TrackBuilder>();
		TrackNode lSecond = lBuilder.AddTrack(Item());
		TrackNodePool lPool;
		lBuilder.TryGetPool(kStraight, out lPool);
		TrackNode lNode;
		float lTravel;

		// 60 is 10 into the second node's 50, so the travel is 10 / 50 = 0.2.
		Assert.True(lBuilder.FindClosestNodeFast(60f, out lNode, out lTravel));
		Assert.Same(lSecond, lNode);
		Assert.Equal(0.2f, lTravel, 3);
		// Making the second node current culls the first. It leaves the active list, its link to
		// the second node is cleared and it returns to the straight piece's pool.
		lBuilder.SetCurrentNode(lSecond, 0);

		Assert.Equal(new[] { lSecond }, lBuilder.activeTracks);
		Assert.Null(lSecond.parentNode);
		Assert.Null(lSecond.trackInstance.inputConnections[0].other);
		Assert.Contains(lFirst, lPool.available);
	}

	[Fact]
	public void LayerConfigurationIsChosenForTheTrackSpeed()
	{
		TrackContent.Reset();
		TrackRefBase lLayout = TrackContent.Layout("Straight Layout", 50f);
		TrackContent.Track(kStraight, lLayout, TrackCategory.Random);
		TrackObjectData lSlow = TrackContent.Data<TrackObjectData>("Lane0", 10f);
		TrackObjectData lFast = TrackContent.Data<TrackObjectData>("Lane2", 10f);
		GameTrackLayer lLayer = TrackContent.Layer(kItems, lLayout, 0, lSlow, lFast);
		// Configuration 0 covers speeds up to 15 and the added "Fast" one covers 15 and up. Fast
		// is not mirrorable, so its object keeps its side.
		lLayer.GetConfiguration(0).maxSpeed = 15f;
		lLayer.AddConfiguration("Fast");
		lLayer.GetConfiguration(1).minSpeed = 15f;
		lLayer.GetConfiguration(1).mirrorable = false;
		// By the result below, lSlow belongs only to configuration 0 and lFast only to
		// configuration 1.
		lSlow.activeConfigs = 1;
		lFast.activeConfigs = 2;
		TrackContent.Layer(kGround, lLayout, 0);
		TrackBuilder lBuilder = TrackContent.Build(TrackContent.BuilderData(new[] { kStraight }, 2, new[] { kItems }, new[] { kGround }));

		TrackQueueItem lItem = Item();
		lItem.speed = 18f;
		TrackNode lNode = lBuilder.AddTrack(lItem);
		lNode.UpdateNodeTree(0f, kFar, kFar, kFar, kFar);

		TrackNodeLayerMgr lItems = lNode.GetLayerMgr(TrackNode.LayerMgrId.LaneItem);
		// Speed 18 selects configuration 1, leaving one view: lFast on Lane2 at x 3, z 10.
		Assert.Equal(1, lItems.layerConfigIdx);
		Assert.Equal(1, lItems.trackViewCount);
		TrackContent.AssertNear(new Vector3(3f, 0f, 10f), lItems.GetTrackView(0).transform.position);
	}

	[Fact]
	public void MirrorableConfigurationGetsAMirroredCopyOfItsObjects()
	{
		TrackContent.Reset();
		TrackRefBase lLayout = TrackContent.Layout("Straight Layout", 50f);
		TrackContent.Track(kStraight, lLayout, TrackCategory.Random);
		TrackObjectData lData = TrackContent.Data<TrackObjectData>(TrackScene.kAlignment, 10f);
		lData.splineOffsetPos = new Vector2(2f, 0f);
		// Marking configuration 0 as mirrorable leads the builder to add a second, mirrored
		// configuration (the count checked below).
		TrackContent.Layer(kItems, lLayout, 0, lData).GetConfiguration(0).mirrorable = true;
		TrackContent.Layer(kGround, lLayout, 0);
		TrackBuilder lBuilder = TrackContent.Build(TrackContent.BuilderData(new[] { kStraight }, 2, new[] { kItems }, new[] { kGround }));
		List<Vector3> lPositions = new List<Vector3>();

		for (int i = 0; i < 2; i++)
		{
			TrackNode lNode = lBuilder.AddTrack(Item());
			lNode.UpdateNodeTree(0f, kFar, kFar, kFar, kFar);
			TrackNodeLayerMgr lItems = lNode.GetLayerMgr(TrackNode.LayerMgrId.LaneItem);
			// Positions are taken relative to each node, so the two nodes can be compared despite
			// their different z.
			lPositions.Add(lItems.GetTrackView(0).transform.position - lNode.transform.position);
		}

		Assert.Equal(2, lBuilder.themedLayerMatrices.GetMatrixWithContext(TrackContent.context, ThemedLayerMatrices.MatrixLayer.Laneitems).FindLayerEntry(kItems).layerPrefab.configurationCount);
		// Across the two nodes, one holds the object at x 2 and the other holds the mirrored copy
		// at x -2.
		Assert.Contains(lPositions, p => (p - new Vector3(2f, 0f, 10f)).magnitude < 0.001f);
		Assert.Contains(lPositions, p => (p - new Vector3(-2f, 0f, 10f)).magnitude < 0.001f);
	}

	[Fact]
	public void ShieldHitDestroysLaneItemsInRangeButSparesIndestructibleOnesAndTakesTheWholeGroup()
	{
		TrackContent.Reset();
		TrackObjectData lNear = TrackContent.Data<TrackObjectData>("Lane0", 10f);
		TrackObjectData lSolid = TrackContent.Data<TrackObjectData>("Lane1", 12f);
		lSolid.indestructable = true;
		TrackObjectData lGrouped = TrackContent.Data<TrackObjectData>("Lane2", 14f);
		lGrouped.contiguousGroup = "Fence";
		TrackObjectData lGroupFar = TrackContent.Data<TrackObjectData>("Lane2", 40f);
		lGroupFar.contiguousGroup = "Fence";
		TrackObjectData lFar = TrackContent.Data<TrackObjectData>("Lane0", 45f);
		// Section places the node at the origin, so each view's z equals its data distance.
		TrackNode lNode = TrackContent.Section(50f, lNear, lSolid, lGrouped, lGroupFar, lFar);
		lNode.UpdateNodeTree(0f, kFar, kFar, kFar, kFar);
		GameTrackNodeLayerMgr lItems = (GameTrackNodeLayerMgr)lNode.GetLayerMgr(TrackNode.LayerMgrId.LaneItem);
		Assert.Equal(5, lItems.activeViewCount);

		lNode.OperateOnViewsInRangeFromTreeRoot(10f, 10f, 10f, TrackLayer.RangeType.Partial, TrackNode.LayerMgrFlags.LaneItem, new DestroyViewsOperation(DestroyViewsOperation.DestroyType.ShieldCollision));
		// The tree is updated again so the destroyed views are dropped before the active ones are
		// listed.
		lNode.UpdateNodeTree(0f, kFar, kFar, kFar, kFar);

		List<string> lLeft = new List<string>();
		for (int i = 0; i < lItems.trackViewCount; i++)
		{
			if (lItems.IsTrackViewActive(i))
			{
				lLeft.Add(lItems.GetTrackView(i).iData.splineName + "@" + lItems.GetTrackView(i).transform.position.z.ToString("0"));
			}
		}
		// Lane0@10 and Lane2@14 fall in the range and are destroyed, while Lane1@12 survives
		// because it is indestructible. Lane2@40 lies outside the range but shares the "Fence"
		// group, so it goes too. Lane0@45 is simply out of range. The list follows view index
		// order.
		Assert.Equal(new[] { "Lane1@12", "Lane0@45" }, lLeft);
	}
}
