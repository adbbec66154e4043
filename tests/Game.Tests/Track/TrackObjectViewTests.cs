/*
 * Places track objects on a TrackContent section and drives their views through UpdateNodeTree,
 * checking how each kind of object is placed and reacts. The kinds covered are breakables, lane
 * walkers, side poppers, trains, respawn triggers, clouds, the Polygoon and grind groups, plus the
 * per-frame enable limit and smashing a whole contiguous group. PlayerAt passes kFar for every
 * range, so every view on a section is in range and only the player distance changes between
 * calls. Tests that need physics, animation or per-frame updates step the engine loop after
 * placing the player.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TrackObjectViewTests
{
	const string kModel = "Prefabs/Obstacles/Thing.model.prefab";
	const string kCollision = "Prefabs/Obstacles/Thing.collision.prefab";
	/// <summary>
	/// 1000 exceeds every section used here, so range never hides a view.
	/// </summary>
	const float kFar = 1000f;

	static TrackNodeLayerMgr Items(TrackNode pNode)
	{
		return pNode.GetLayerMgr(TrackNode.LayerMgrId.LaneItem);
	}

	static void PlayerAt(TrackNode pNode, float pDistance)
	{
		pNode.UpdateNodeTree(pDistance, kFar, kFar, kFar, kFar);
	}

	[Fact]
	public void BreakableObstacleBreaksOnTheFirstHit()
	{
		TrackContent.Reset();
		BreakableObjectModel lModel = TrackContent.Asset<BreakableObjectModel>(kModel);
		lModel.original = new GameObject("Original");
		lModel.original.transform.SetParent(lModel.transform, false);
		lModel.broken = new GameObject("Broken");
		lModel.broken.transform.SetParent(lModel.transform, false);
		TrackContent.Asset<BreakableObjectCollision>(kCollision).gameObject.AddComponent<BoxCollider>();
		// Lane2 puts the obstacle 3 to the side of the alignment, as the view position shows.
		TrackNode lNode = TrackContent.Section(100f, TrackContent.Data<BreakableObjectData>("Lane2", 20f, kModel, kCollision));
		PlayerAt(lNode, 0f);
		BreakableObjectTrackView lView = (BreakableObjectTrackView)Items(lNode).GetTrackView(0);
		BreakableObjectModel lRock = lView.GetComponentInChildren<BreakableObjectModel>();
		BreakableObjectCollision lRockCollision = lView.GetComponentInChildren<BreakableObjectCollision>();
		TrackContent.AssertNear(new Vector3(3f, 0f, 20f), lView.transform.position);
		Assert.True(lRock.original.activeSelf);
		Assert.False(lRock.broken.activeSelf);

		GameObject lPlayer = new GameObject("Player body");
		lPlayer.AddComponent<Rigidbody>();
		lPlayer.AddComponent<BoxCollider>();
		// A body with a Rigidbody and a collider placed on the obstacle gives the physics step a
		// contact.
		lPlayer.transform.position = new Vector3(3f, 0f, 20f);
		// One step is enough for the hit to swap the original for the broken model and deactivate
		// the collision.
		EngineLoop.Step();

		Assert.False(lRock.original.activeSelf);
		Assert.True(lRock.broken.activeSelf);
		Assert.False(lRockCollision.gameObject.activeSelf);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void LaneWalkerComingTowardsThePlayerMeetsThemAtItsPlace()
	{
		TrackContent.Reset();
		TrackContent.Asset<TrackObjectModel>(kModel);
		TrackContent.Asset<TrackObjectCollision>(kCollision);
		LaneWalkerData lData = TrackContent.Data<LaneWalkerData>("Lane1", 30f, kModel, kCollision);
		// A negative speedFactor sends the walker toward the player at 0.8 of the player's speed.
		lData.speedFactor = -0.8f;
		lData.startDistance = 50f;
		TrackNode lNode = TrackContent.Section(100f, lData);

		// 20 before the meeting point the walker, at 0.8 of the player's speed, is 16 beyond it.
		PlayerAt(lNode, 10f);
		LaneWalkerTrackView lView = (LaneWalkerTrackView)Items(lNode).GetTrackView(0);
		TrackObjectModel lModel = lView.GetComponentInChildren<TrackObjectModel>();
		TrackObjectCollision lCollision = lView.GetComponentInChildren<TrackObjectCollision>();
		// 30 + 0.8 × 20 = 46.
		Assert.Equal(46f, lModel.transform.position.z, 3);
		PlayerAt(lNode, 30f);
		TrackContent.AssertNear(new Vector3(0f, 0f, 30f), lModel.transform.position);
		// The collision waits at the meeting point, stretched by the closing speed (1 / 1.8).
		TrackContent.AssertNear(new Vector3(0f, 0f, 30f), lCollision.transform.position);
		Assert.Equal(1f / 1.8f, lCollision.transform.localScale.z, 4);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void SidePopperSlidesAcrossTheLaneAsThePlayerPasses()
	{
		TrackContent.Reset();
		TrackContent.Asset<SidePopperModel>(kModel);
		// The collision asset is given a length of 4.
		TrackContent.Asset<SidePopperCollision>(kCollision).length = 4f;
		SidePopperData lData = TrackContent.Data<SidePopperData>("Lane1", 50f);
		lData.modelBoundsMinZ = 0f;
		lData.modelBoundsMaxZ = 0f;
		lData.carriages = new[] { new ModelCollisionPaths { model = kModel, collision = kCollision } };
		TrackNode lNode = TrackContent.Section(100f, lData);

		// It starts 20 to the side, crosses the lane as the player reaches it and overruns by 10.
		PlayerAt(lNode, 30f);
		SidePopperTrackView lView = (SidePopperTrackView)Items(lNode).GetTrackView(0);
		Transform lCart = lView.GetComponentInChildren<SidePopperModel>().transform;
		// At 30, 20 short of the object at 50, the cart is 20 to the side, so its side offset
		// equals the distance still to run.
		TrackContent.AssertNear(new Vector3(20f, 0f, 50f), lCart.position);
		// The collision stays in the lane at 50 while the model slides.
		TrackContent.AssertNear(new Vector3(0f, 0f, 50f), lView.GetComponentInChildren<SidePopperCollision>().transform.position);
		PlayerAt(lNode, 50f);
		TrackContent.AssertNear(new Vector3(0f, 0f, 50f), lCart.position);
		PlayerAt(lNode, 60f);
		// 10 past the object, the cart is at -10, continuing the same one-to-one slide.
		TrackContent.AssertNear(new Vector3(-10f, 0f, 50f), lCart.position);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TrainCarriagesTrailTheHeadAlongTheLane()
	{
		TrackContent.Reset();
		TrackContent.Asset<TrainCarriageModel>(kModel);
		// Each carriage is 10 long, set on the collision asset.
		TrackContent.Asset<TrainCarriageCollision>(kCollision).carriageLength = 10f;
		TrainData lData = TrackContent.Data<TrainData>("Lane1", 60f);
		lData.speedFactor = -0.8f;
		lData.startDistance = 50f;
		TrainData.Carriage lCarriage = new TrainData.Carriage { carriageModel = kModel, carriageCollision = kCollision, pickupCount = 0 };
		// The same carriage entry is listed twice, giving two carriages behind the head.
		lData.carriageData = new[] { lCarriage, lCarriage };
		TrackNode lNode = TrackContent.Section(200f, lData);

		// At 60 the player is at the meeting point, which the head reaches at the same moment.
		PlayerAt(lNode, 60f);
		TrainTrackView lView = (TrainTrackView)Items(lNode).GetTrackView(0);
		TrainCarriageModel[] lModels = lView.GetComponentsInChildren<TrainCarriageModel>();
		TrainCarriageCollision[] lCollisions = lView.GetComponentsInChildren<TrainCarriageCollision>();
		// Carriage centres 10 apart, the first half a carriage behind the head, which has reached
		// the meeting point at 60.
		TrackContent.AssertNear(new Vector3(0f, 0f, 65f), lModels[0].transform.position);
		TrackContent.AssertNear(new Vector3(0f, 0f, 75f), lModels[1].transform.position);
		// The collisions wait at the meeting point, spaced and stretched by the closing speed.
		Assert.Equal(60f + 5f / 1.8f, lCollisions[0].transform.position.z, 3);
		Assert.Equal(60f + 15f / 1.8f, lCollisions[1].transform.position.z, 3);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void RespawnTriggerIsATriggerBoxThePlayerCanFindTheRespawnPointOn()
	{
		TrackContent.Reset();
		RespawnTriggerData lRespawn = RespawnTriggerData.CreateRespawnZone();
		lRespawn.splineName = TrackScene.kAlignment;
		lRespawn.layerSplineDist = 40f;
		// The local position matches the spline distance, so the respawn point can be checked at
		// 40.
		lRespawn.transform.localPosition = new Vector3(0f, 0f, 40f);
		TrackNode lNode = TrackContent.Section(100f, lRespawn);

		PlayerAt(lNode, 0f);

		RespawnTriggerTrackView lView = (RespawnTriggerTrackView)Items(lNode).GetTrackView(0);
		BoxCollider lBox = lView.GetComponent<BoxCollider>();
		Assert.True(lBox.isTrigger);
		Assert.Equal(TriggerObjectData.kDefaultTriggerSize, lBox.size);
		Assert.Equal(17, lView.gameObject.layer);
		Assert.Equal("Respawn", lView.tag);
		// The respawn point is read from the same object as the box and lies at the spline
		// distance 40.
		TrackContent.AssertNear(new Vector3(0f, 0f, 40f), lBox.GetComponent<RespawnTriggerTrackView>().GetRespawnPoint());
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TrackOptimiserLimitsHowManyObjectsOfATypeAreEnabledEachFrame()
	{
		TrackContent.Reset();
		TrackNode lNode = TrackContent.Section(100f, TrackContent.Data<TrackObjectData>("Lane0", 10f), TrackContent.Data<TrackObjectData>("Lane1", 20f), TrackContent.Data<TrackObjectData>("Lane2", 30f));
		// The limit is per data type: at most two TrackObjectData views may be enabled in one
		// frame.
		SingletonMonoBehaviour<TrackOptimiser>.Instance.EnableLimit[typeof(TrackObjectData)] = 2;

		PlayerAt(lNode, 0f);
		Assert.Equal(2, Items(lNode).activeViewCount);
		// A second update in the same frame still stops at two, so the limit counts across calls
		// within a frame.
		PlayerAt(lNode, 0f);
		Assert.Equal(2, Items(lNode).activeViewCount);
		// Stepping starts a new frame, and the third view is then enabled.
		EngineLoop.Step();
		PlayerAt(lNode, 0f);
		Assert.Equal(3, Items(lNode).activeViewCount);
		// frameHistoryMax keeps the most views enabled in any one frame, which the limit held at
		// 2.
		Assert.Equal(2, SingletonMonoBehaviour<TrackOptimiser>.Instance.frameHistoryMax.enabled[typeof(TrackObjectData)]);
	}

	[Fact]
	public void InvincibleHitSmashesTheObstacleAndTakesItsWholeGroup()
	{
		TrackContent.Reset();
		BreakableObjectModel lModel = TrackContent.Asset<BreakableObjectModel>(kModel);
		lModel.original = new GameObject("Original");
		lModel.original.transform.SetParent(lModel.transform, false);
		TrackContent.Asset<BreakableObjectCollision>(kCollision).gameObject.AddComponent<BoxCollider>();
		BreakableObjectData lFirst = TrackContent.Data<BreakableObjectData>("Lane0", 20f, kModel, kCollision);
		BreakableObjectData lSecond = TrackContent.Data<BreakableObjectData>("Lane2", 24f, kModel, kCollision);
		// Both share the Barrier group, and the second is marked as a child of it.
		lFirst.contiguousGroup = lSecond.contiguousGroup = "Barrier";
		lSecond.contiguousChild = true;
		TrackNode lNode = TrackContent.Section(100f, lFirst, lSecond);
		PlayerAt(lNode, 0f);
		TrackObjectTrackView lHit = (TrackObjectTrackView)Items(lNode).GetTrackView(0);
		BreakableObjectCollision lCollision = lHit.GetComponentInChildren<BreakableObjectCollision>();

		// Called on a bare controller with the hit collision object: the collision is switched
		// off, its model gets ObjectDisappear, view 0 stays active and the group child at index 1
		// is deactivated.
		new GameObject("Endless").AddComponent<EndlessTrackController>().SetTrackObjectToInactive("Soft", lCollision.gameObject);

		Assert.False(lCollision.gameObject.activeSelf);
		Assert.NotNull(lHit.GetComponentInChildren<BreakableObjectModel>().GetComponent<ObjectDisappear>());
		Assert.True(Items(lNode).IsTrackViewActive(0));
		Assert.False(Items(lNode).IsTrackViewActive(1));
		// The group stays gone when the player comes by again.
		PlayerAt(lNode, 0f);
		// Updating again does not bring the child back.
		Assert.False(Items(lNode).IsTrackViewActive(1));
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void CloudsFloatAtTheCloudHeightAsItChangesAndAtARandomSideDistance()
	{
		TrackContent.Reset();
		CloudsController lClouds = new GameObject("Clouds").AddComponent<CloudsController>();
		// Base height 30 and height factor 0.5 with the clouds object at y 4 give 30 + 0.5 × 4 =
		// 32.
		SceneBuilder.Set(lClouds, "m_BaseHeight", 30f);
		SceneBuilder.Set(lClouds, "m_HeightFactor", 0.5f);
		lClouds.transform.position = new Vector3(0f, 4f, 0f);
		TrackContent.Asset<CloudObjectModel>(kModel);
		TrackNode lNode = TrackContent.Section(100f, TrackContent.Data<CloudObjectData>("Lane1", 40f, kModel));

		PlayerAt(lNode, 0f);
		Transform lCloud = Object.FindObjectOfType<CloudObjectModel>().transform;
		Assert.Equal(32f, lCloud.position.y);
		// The side distance is random, within -30 to 100 and off the lane.
		Assert.InRange(lCloud.position.x, -30f, 100f);
		Assert.NotEqual(0f, lCloud.position.x);
		Assert.Equal(40f, lCloud.position.z, 3);

		lClouds.transform.position = new Vector3(0f, 10f, 0f);
		EngineLoop.Step();
		// With the clouds object at y 10, one step gives 30 + 0.5 × 10 = 35, so cloud height is
		// updated each frame.
		Assert.Equal(35f, lCloud.position.y);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void PolygoonMovesIntoTheRunnersLaneTacklesAndSetsTheChaserOnThem()
	{
		RunScene lScene = TrackContent.Reset();
		PolygoonModel lModel = TrackContent.Asset<PolygoonModel>(kModel);
		foreach (string lClip in new[] { "Idle", "IdleToRun", "Run", "Switch_L", "Switch_R", "SlideIn", "Slide", "SlideOut" })
		{
			// Run and Slide loop with length 1, and the other clips play once in 0.3.
			lModel.animation.AddClip(new AnimationClip { name = lClip, length = lClip == "Run" || lClip == "Slide" ? 1f : 0.3f, wrapMode = lClip == "Run" || lClip == "Slide" ? WrapMode.Loop : WrapMode.Once }, lClip);
		}
		PolygoonCollision lCollision = TrackContent.Asset<PolygoonCollision>(kCollision);
		SceneBuilder.Set(lCollision, "m_RunningCollision", TrackScene.Trigger(lCollision.transform, "Running", "ObstacleFootballer", new Vector3(0f, 1f, 0f), new Vector3(1.5f, 2f, 1f)).gameObject);
		SceneBuilder.Set(lCollision, "m_SlidingCollision", TrackScene.Trigger(lCollision.transform, "Sliding", "ObstacleFootballer", new Vector3(0f, 1f, 0f), new Vector3(1.5f, 2f, 1f)).gameObject);
		PolygoonData lData = TrackContent.Data<PolygoonData>(TrackScene.kAlignment, 30f, kModel, kCollision);
		// Offset -3 puts it to the side of the alignment, out of the runner's lane.
		lData.splineOffsetPos = new Vector2(-3f, 0f);
		lData.speedFactor = -0.5f;
		lData.startDistance = 40f;
		TrackContent.Run(lScene, lData);
		EngineLoop.Step();
		Transform lPolygoon = Object.FindObjectOfType<PolygoonModel>().transform;
		Assert.Equal(-3f, lPolygoon.position.x);
		Assert.Equal(120f, lPolygoon.position.z, 0);

		// Steps until it moves into x 0, the runner's lane, and the 80 cap stops the loop if it
		// never does.
		while (lPolygoon.position.x != 0f && lScene.Player.m_HugoTransform.position.z < 80f)
		{
			EngineLoop.Step();
		}
		// It runs at the runner from 120 and steps into their lane once it has come 16 of its 40.
		Assert.InRange(lPolygoon.position.z, 100f, 105f);
		Assert.True(lPolygoon.GetComponentInChildren<Animation>().IsPlaying("Run"));
		// Waits for SlideIn. When it starts, the sliding collision is active and Scylla is not yet
		// following the player.
		while (!lPolygoon.GetComponentInChildren<Animation>().IsPlaying("SlideIn") && lScene.Player.m_HugoTransform.position.z < 80f)
		{
			EngineLoop.Step();
		}
		PolygoonCollision lOnTrack = Object.FindObjectOfType<PolygoonCollision>();
		Assert.True(((GameObject)SceneBuilder.Get(lOnTrack, "m_SlidingCollision")).activeSelf);
		Assert.False(Scylla.Instance.BossFollowPlayer);

		// 1.5 seconds later Scylla follows the player, and the game is still in the Endless state.
		EngineLoop.StepSeconds(1.5f);

		Assert.True(Scylla.Instance.BossFollowPlayer);
		Assert.Equal(GameController.State.Endless, lScene.Game.state);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void ObjectsOfAContiguousGroupNameTheirCollidersForGrinding()
	{
		TrackContent.Reset();
		TrackContent.Asset<TrackObjectCollision>(kCollision).gameObject.AddComponent<BoxCollider>();
		TrackObjectData lRail = TrackContent.Data<TrackObjectData>("Lane1", 20f, null, kCollision);
		lRail.contiguousGroup = "Rail";
		TrackNode lNode = TrackContent.Section(100f, lRail, TrackContent.Data<TrackObjectData>("Lane1", 40f, null, kCollision));

		PlayerAt(lNode, 0f);

		Collider lGrouped = ((Component)Items(lNode).GetTrackView(0)).GetComponentInChildren<Collider>();
		Collider lSingle = ((Component)Items(lNode).GetTrackView(1)).GetComponentInChildren<Collider>();
		// A collider in a contiguous group is renamed "Grind:" followed by the group name, and
		// FindGrindGroup returns that group. An ungrouped collider gives null.
		Assert.Equal("Grind:Rail", lGrouped.name);
		Assert.Equal("Rail", TrackObjectCollision.FindGrindGroup(lGrouped));
		Assert.Null(TrackObjectCollision.FindGrindGroup(lSingle));
		Assert.Empty(RunScene.Exceptions());
	}
}
