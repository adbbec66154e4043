using System;
using System.Collections.Generic;
using System.Linq;
using BrivaRo.PickupManager;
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
		// The pickup spawner takes its coins, hidden until it places them, from the core theme.
		GameObject lCoreCoin = SceneObjects.Prefab<CoinPickup>("CoinSmall", "ModelType", ScriptableObject.CreateInstance<CoinSmallPickup>()).gameObject;
		lCoreCoin.SetActive(false);
		Resources.Add("Core/" + kCoin.Substring(0, kCoin.LastIndexOf('.')), lCoreCoin);
		for (int i = 0; i < kPickups.Length; i++)
		{
			FFPickupDefinition lType = (FFPickupDefinition)ScriptableObject.CreateInstance(kPickupTypes[i]);
			if (kPickups[i] == ePickups.LetterPickup)
			{
				Transform lLetters = Asset<LetterPickup>(PickupModel(kPickups[i]), "ModelType", lType).letterModelRoot;
				for (char lLetter = 'A'; lLetter <= 'Z'; lLetter++)
				{
					SceneObjects.Child(lLetters, "Letter_" + lLetter);
				}
			}
			else
			{
				Asset<PickupBase>(PickupModel(kPickups[i]), "ModelType", lType);
			}
		}
		Asset<CloudObjectModel>(kCloud);
		string lTutorial = Tutorial(lLayout);
		TutorialTrackList = SceneObjects.Prefab<TrackSectionListData>("TutorialTrackList",
			"sections", new[] { new TrackSectionData { name = "Tutorial", laneItems = new[] { lTutorial } } });
		List<string> lLaneItems = new List<string> { lTutorial };
		for (int i = 0; i < 10; i++)
		{
			lLaneItems.Add(LayerPath("Spacer" + i));
			Layer(lLaneItems[lLaneItems.Count - 1], lLayout, LayerCategory.TrackSpacer, i > 1 ? new TrackObjectData[0] : new[] { Zone(i == 0 ? RespawnTriggerData.CreateRespawnZone() : (TriggerObjectData)MetricTriggerData.CreateMetricZone()) });
		}
		for (int i = 0; i < 3; i++)
		{
			lLaneItems.Add(Items(lLayout, "Run" + i));
		}
		lLaneItems.AddRange(TrackObjects(lLayout));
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
		// A match's track (BeginChallenge): a goal first, then the lane items an endless zone draws, a spacer between each two.
		lController.challengeCriteriaStarter = new EndlessTrackCriteriaData { trackCatsRequire = TrackCategory.Random, laneItemPathContains = "/Goal." };
		lController.challengeCriteria = new EndlessTrackCriteriaData { trackCatsRequire = TrackCategory.Random, laneItemsExclude = LayerCategory.Tutorial | LayerCategory.TrackSpacer };
		lController.challengeCriteriaSpacers = new EndlessTrackCriteriaData { trackCatsRequire = TrackCategory.Random, laneItemsRequire = LayerCategory.TrackSpacer };
		return lController;
	}

	/// <summary>The pickups of the scene's pickup table, each with its definition type.</summary>
	static readonly ePickups[] kPickups = { ePickups.Magnet, ePickups.ScoreMultiplier, ePickups.CoinMultiplier, ePickups.Rocket, ePickups.Invincibility,
		ePickups.DoubleJump, ePickups.MysteryBox, ePickups.PointsLarge, ePickups.LetterPickup, ePickups.Token };
	static readonly Type[] kPickupTypes = { typeof(MagnetPickup), typeof(ScoreMultiplierPickup), typeof(CoinMultiplierPickup), typeof(RocketPickup), typeof(InvincibilityPickup),
		typeof(DoubleJumpPickup), typeof(MysteryBoxPickup), typeof(PointsLargePickup), typeof(LetterPickupDefinition), typeof(TokenPickup) };

	/// <summary>The model of a pickup of the table in the theme.</summary>
	public static string PickupModel(ePickups pPickup)
	{
		return pPickup == ePickups.CoinSmall ? kCoin : "Prefabs/Pickups/" + pPickup + ".prefab";
	}

	/// <summary>
	/// The pickups that placeholders and a boost's landing may place (PlaceholderPickupMgr's
	/// data), by their models in the theme, and the small coin the pickup spawner drops.
	/// </summary>
	public static PlaceholderPickupMgr.Data PlaceholderPickups()
	{
		List<PlaceholderPickupMgr.PickupData> lTable = new List<PlaceholderPickupMgr.PickupData>();
		foreach (ePickups lPickup in kPickups.Concat(new[] { ePickups.CoinSmall }))
		{
			lTable.Add(new PlaceholderPickupMgr.PickupData { identifier = lPickup.ToString(), type = lPickup, modelPath = PickupModel(lPickup), unaffectedByGlobalInterval = true });
		}
		return new PlaceholderPickupMgr.Data { pickupData = lTable };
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

	/// <summary>The lane beside the middle one that the track objects stand in, past the middle lane's wall.</summary>
	const string kSide = "Lane0";

	/// <summary>A run of small coins down the middle lane from pDistance, 3 apart over 15.</summary>
	static PickupPathData Coins(float pDistance)
	{
		PickupPathData lCoins = Data<PickupPathData>(kAlignment, pDistance, kCoin);
		lCoins.zoneLength = 15f;
		lCoins.spacing = 3f;
		return lCoins;
	}

	/// <summary>A trigger zone (a respawn or metric zone) placed half way along the middle lane.</summary>
	static TriggerObjectData Zone(TriggerObjectData pZone)
	{
		pZone.splineName = kAlignment;
		pZone.layerSplineDist = kLength / 2f;
		pZone.transform.localPosition = new Vector3(0f, 0f, kLength / 2f);
		return pZone;
	}

	/// <summary>A placeholder in the left lane at pDistance that places pPickup (a coin when it may not).</summary>
	static PlaceholderPickupData Placeholder(float pDistance, ePickups pPickup)
	{
		PlaceholderPickupData lData = Data<PlaceholderPickupData>(kSide, pDistance);
		lData.validPickupModels = new List<string> { PickupModel(pPickup) };
		lData.fallbackPickupModel = kCoin;
		return lData;
	}

	/// <summary>
	/// The lane items that hold each kind of track object the code handles, in its plainest
	/// form, each in the left lane past the middle lane's coins and wall (Items): a goal (a side
	/// popper's target), a ball switch, a side popper, the placeholders of the pickup table with a
	/// coin ring between the letter's and the rocket's, a breakable barrier, a train with a ramp to a
	/// standing carriage's roof and a jump path beside it, a lane walker and Polygoon, and a ramp up
	/// to a rooftop.
	/// </summary>
	static IEnumerable<string> TrackObjects(TrackRefBase pLayout)
	{
		const string kTarget = "Prefabs/Targets/Target.model.prefab";
		const string kTargetCollision = "Prefabs/Targets/Target.collision.prefab";
		SidePopperTargetModel lTarget = Asset<SidePopperTargetModel>(kTarget);
		lTarget.target.localPosition = new Vector3(0f, 2f, 0f);
		SidePopperTargetCollision lTargetCollision = Asset<SidePopperTargetCollision>(kTargetCollision, "length", 4f);
		// The collision faces the way the target slides (across the lane): its x runs along the lane.
		Trigger(lTargetCollision.transform, "Near", "Untagged", new Vector3(-20f, 1f, 0f), new Vector3(30f, 2f, 3f));
		SidePopperTargetData lGoal = Data<SidePopperTargetData>(kSide, 40f);
		lGoal.modelBoundsMinZ = lGoal.modelBoundsMaxZ = 0f;
		lGoal.carriages = new[] { new ModelCollisionPaths { model = kTarget, collision = kTargetCollision } };
		SceneObjects.Set(lGoal, "m_AwardedPoints", kGoalPoints);
		yield return Items(pLayout, "Goal", lGoal);

		const string kSwitch = "Prefabs/Targets/Switch.model.prefab";
		const string kSwitchCollision = "Prefabs/Targets/Switch.collision.prefab";
		BallSwitchModel lSwitch = Asset<BallSwitchModel>(kSwitch);
		lSwitch.target.localPosition = new Vector3(0f, 2f, 0f);
		lSwitch.animation.clip = new AnimationClip { name = "Hit", length = 1f };
		Trigger(Asset<BallSwitchCollision>(kSwitchCollision).transform, "Near", "Untagged", new Vector3(0f, 1f, -20f), new Vector3(3f, 2f, 30f));
		BallSwitchData lSwitchData = Data<BallSwitchData>(kSide, 40f, kSwitch, kSwitchCollision);
		SceneObjects.Set(lSwitchData, "m_AwardedPoints", kGoalPoints);
		yield return Items(pLayout, "BallSwitch", lSwitchData);

		const string kPopper = "Prefabs/Obstacles/Popper.model.prefab";
		const string kPopperCollision = "Prefabs/Obstacles/Popper.collision.prefab";
		Asset<SidePopperModel>(kPopper);
		Obstacle(Asset<SidePopperCollision>(kPopperCollision, "length", 4f).transform, "Obstacle");
		SidePopperData lPopper = Data<SidePopperData>("Lane2", 40f);
		lPopper.modelBoundsMinZ = lPopper.modelBoundsMaxZ = 0f;
		lPopper.carriages = new[] { new ModelCollisionPaths { model = kPopper, collision = kPopperCollision } };
		yield return Items(pLayout, "SidePopper", lPopper);

		yield return Items(pLayout, "PickupsA", Placeholder(30f, ePickups.Magnet), Placeholder(38f, ePickups.ScoreMultiplier), Placeholder(46f, ePickups.CoinMultiplier), Placeholder(22f, ePickups.Token));
		yield return Items(pLayout, "PickupsB", Placeholder(30f, ePickups.DoubleJump), Placeholder(38f, ePickups.MysteryBox), Placeholder(46f, ePickups.PointsLarge));
		PickupPathData lRing = Data<PickupPathData>(kSide, 38f, Ring());
		lRing.zoneLength = 0f;
		yield return Items(pLayout, "PickupsC", Placeholder(30f, ePickups.LetterPickup), lRing, Placeholder(45f, ePickups.Rocket));

		const string kBarrier = "Prefabs/Obstacles/Barrier.model.prefab";
		const string kBarrierCollision = "Prefabs/Obstacles/Barrier.collision.prefab";
		BreakableObjectModel lBarrier = Asset<BreakableObjectModel>(kBarrier);
		lBarrier.original = SceneObjects.Child(lBarrier.transform, "Original").gameObject;
		lBarrier.broken = SceneObjects.Child(lBarrier.transform, "Broken").gameObject;
		Obstacle(Asset<BreakableObjectCollision>(kBarrierCollision).transform, "Obstacle");
		yield return Items(pLayout, "Breakable", Placeholder(28f, ePickups.Invincibility), Data<BreakableObjectData>(kSide, 45f, kBarrier, kBarrierCollision));

		const string kCarriage = "Prefabs/Obstacles/Carriage.model.prefab";
		const string kCarriageCollision = "Prefabs/Obstacles/Carriage.collision.prefab";
		const string kRamp = "Prefabs/Obstacles/Ramp.collision.prefab";
		Asset<TrainCarriageModel>(kCarriage);
		// A carriage's body: its front stops the runner, its roof is walked on.
		Obstacle(Asset<TrainCarriageCollision>(kCarriageCollision, "carriageLength", 10f).transform, "Obstacle").size = new Vector3(1.5f, kRoof, 10f);
		TrainData.Carriage lCarriageData = new TrainData.Carriage { carriageModel = kCarriage, carriageCollision = kCarriageCollision };
		TrainData lTrain = Data<TrainData>("Lane2", 40f);
		lTrain.speedFactor = -0.8f;
		lTrain.startDistance = 50f;
		lTrain.carriageData = new[] { lCarriageData, lCarriageData };
		// Beside it, a ramp up to the roof of a standing carriage: it ends a little above the roof, so
		// that the runner's feet clear the carriage's front.
		Asset<TrackObjectCollision>(kRamp, Slope("Slope", 0f, kRoof + 0.25f, 10f));
		yield return Items(pLayout, "Train", lTrain, Data<TrackObjectData>(kSide, 25f, null, kRamp), Data<TrackObjectData>(kSide, 35f, kCarriage, kCarriageCollision),
			Data<JumpPathData>(kAlignment, 40f, kCoin));

		const string kWalker = "Prefabs/Obstacles/Walker.model.prefab";
		const string kWalkerCollision = "Prefabs/Obstacles/Walker.collision.prefab";
		Asset<TrackObjectModel>(kWalker);
		Obstacle(Asset<TrackObjectCollision>(kWalkerCollision).transform, "Obstacle");
		LaneWalkerData lWalker = Data<LaneWalkerData>("Lane2", 30f, kWalker, kWalkerCollision);
		lWalker.speedFactor = -0.8f;
		lWalker.startDistance = 50f;
		const string kPolygoon = "Prefabs/Obstacles/Polygoon.model.prefab";
		const string kPolygoonCollision = "Prefabs/Obstacles/Polygoon.collision.prefab";
		PolygoonModel lPolygoonModel = Asset<PolygoonModel>(kPolygoon);
		foreach (string lClip in new[] { "Idle", "IdleToRun", "Run", "Switch_L", "Switch_R", "SlideIn", "Slide", "SlideOut" })
		{
			bool lLoops = lClip == "Run" || lClip == "Slide";
			lPolygoonModel.animation.AddClip(new AnimationClip { name = lClip, length = lLoops ? 1f : 0.3f, wrapMode = lLoops ? WrapMode.Loop : WrapMode.Once }, lClip);
		}
		// Its body, which a shin pad's charge takes (PlayerController), and its running and sliding triggers, which tackle.
		PolygoonCollision lPolygoonCollision = Asset<PolygoonCollision>(kPolygoonCollision);
		Obstacle(lPolygoonCollision.transform, "Polygoon");
		SceneObjects.Set(lPolygoonCollision, "m_RunningCollision", Trigger(lPolygoonCollision.transform, "Running", "ObstacleFootballer", new Vector3(0f, 1f, 0f), new Vector3(1.5f, 2f, 1f)).gameObject);
		SceneObjects.Set(lPolygoonCollision, "m_SlidingCollision", Trigger(lPolygoonCollision.transform, "Sliding", "ObstacleFootballer", new Vector3(0f, 1f, 0f), new Vector3(1.5f, 2f, 1f)).gameObject);
		PolygoonData lPolygoon = Data<PolygoonData>(kAlignment, 30f, kPolygoon, kPolygoonCollision);
		lPolygoon.splineOffsetPos = new Vector2(-TrackSystemHelper.kTypicalLaneWidth, 0f);
		lPolygoon.speedFactor = -0.5f;
		lPolygoon.startDistance = 40f;
		yield return Items(pLayout, "Walkers", lWalker, lPolygoon);

		// A ramp up to a rooftop, past the rooftop line (PlayerController's height of 10), and the roof.
		const string kRooftopRamp = "Prefabs/Obstacles/RooftopRamp.collision.prefab";
		const string kRooftop = "Prefabs/Obstacles/Rooftop.collision.prefab";
		Asset<TrackObjectCollision>(kRooftopRamp, Slope("RooftopRamp", 0f, kRooftopHeight, 30f));
		Asset<TrackObjectCollision>(kRooftop, Slope("Rooftop", kRooftopHeight, kRooftopHeight, 15f));
		yield return Items(pLayout, "Rooftop", Data<TrackObjectData>(kSide, 20f, null, kRooftopRamp), Data<TrackObjectData>(kSide, 42.5f, null, kRooftop));
	}

	/// <summary>The height of the rooftop the rooftop ramp climbs to.</summary>
	public const float kRooftopHeight = 11f;

	/// <summary>The number of small coins in the ring pickup.</summary>
	public const int kRingCoins = 6;

	/// <summary>
	/// The ring pickup's model: a ring of small coins under its coin root that grow as the runner
	/// nears and, once the ring is taken (it stays to do so), are drawn to the runner and taken.
	/// </summary>
	static string Ring()
	{
		const string kRing = "Prefabs/Pickups/CoinRing.prefab";
		RingPickup lRing = Asset<RingPickup>(kRing, "ModelType", ScriptableObject.CreateInstance<CoinRingPickup>(), "m_BehaviourFlags", PickupBase.eBehaviour.DontDisableOnCollect,
			"scaleCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f), "maxScaleDistance", 2f, "scaleTransitionDistance", 4f, "rotateSpeed", 90f);
		for (int i = 0; i < kRingCoins; i++)
		{
			SceneObjects.Add<CoinPickup>("Coin", lRing.coinRoot, "ModelType", ScriptableObject.CreateInstance<CoinSmallPickup>());
		}
		lRing.ArrangeChildCoins();
		return kRing;
	}

	/// <summary>The points a goal (a target's hit) scores.</summary>
	public const int kGoalPoints = 5;

	/// <summary>
	/// A lane item layer of the theme holding a run of coins in the middle lane before a wall
	/// half way along it (a runner who keeps to the middle lane crashes there), and pData.
	/// </summary>
	static string Items(TrackRefBase pLayout, string pName, params TrackObjectData[] pData)
	{
		string lPath = LayerPath(pName);
		Layer(lPath, pLayout, 0, new TrackObjectData[] { Coins(5f), Data<TrackObjectData>(kAlignment, kLength / 2f, null, kWall) }.Concat(pData).ToArray());
		return lPath;
	}

	/// <summary>The body of an obstacle: a box on the obstacle layer the runner crashes into, tagged pTag.</summary>
	static BoxCollider Obstacle(Transform pCollision, string pTag)
	{
		BoxCollider lBox = SceneObjects.Add<BoxCollider>("Body", pCollision);
		lBox.gameObject.layer = (int)GameController.GameLayers.Obstacle;
		lBox.gameObject.tag = pTag;
		lBox.center = new Vector3(0f, 1f, 0f);
		lBox.size = new Vector3(1.5f, 2f, 1f);
		return lBox;
	}

	/// <summary>
	/// A trigger child of pParent on the trigger layer that passes what enters it to the
	/// collision script, as the collision prefabs' colliders do.
	/// </summary>
	public static BoxCollider Trigger(Transform pParent, string pName, string pTag, Vector3 pCentre, Vector3 pSize)
	{
		GameObject lObject = SceneObjects.Child(pParent, pName).gameObject;
		lObject.layer = (int)GameController.GameLayers.Triggers;
		lObject.tag = pTag;
		lObject.AddComponent<CollisionEventBroadcaster>();
		BoxCollider lBox = lObject.AddComponent<BoxCollider>();
		lBox.isTrigger = true;
		lBox.center = pCentre;
		lBox.size = pSize;
		return lBox;
	}

	/// <summary>
	/// The scene's objects for the track's targets and pickups: the target tweens, a pool of
	/// target visuals for a goal's points, the reticule, the pickup spawner with a pool of small
	/// coins, and the trail that chasers follow.
	/// </summary>
	public static void CreateObjects(Transform pRoot)
	{
		SceneObjects.Add<TargetController>("TargetController", pRoot);
		Pool lTargets = SceneObjects.Add<Pool>("Targets" + kGoalPoints, pRoot, "m_Prefab", EngineLoop.CreatePrefab("Target" + kGoalPoints), "m_PoolCount", 2);
		SceneObjects.Add<TieredTargetController>("TieredTargetController", pRoot,
			"m_TieredTargets", new[] { new TieredTargetController.TieredTargetPool { m_Pool = lTargets, m_AwardedPoints = kGoalPoints } },
			"m_TieredColours", new[] { new TieredTargetController.TieredTargetColour { m_AwardedPoints = kGoalPoints, m_Colour = Color.yellow } });
		SceneObjects.Add<ReticuleController>("Reticule", pRoot);
		Type lType = typeof(PickupSpawner).GetNestedType("Pool", System.Reflection.BindingFlags.NonPublic);
		Array lPools = Array.CreateInstance(lType, 1);
		object lPool = Activator.CreateInstance(lType);
		SceneObjects.Set(lPool, "p_PickupType", ePickups.CoinSmall);
		SceneObjects.Set(lPool, "p_PoolCount", 8);
		lPools.SetValue(lPool, 0);
		SceneObjects.Add<PickupSpawner>("PickupSpawner", pRoot, "p_Pools", lPools);
		SceneObjects.Add<FollowManager>("FollowManager", pRoot);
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

	/// <summary>
	/// The character model's ball bones (OutfitItem): the one at the foot, four bones below the
	/// rig root whose turn the dribbled ball takes, and the one the ball flies on in a boost.
	/// </summary>
	public static void BallBones(GameObject pModel)
	{
		Transform lFoot = pModel.transform.Find("SquashStretchRoot");
		foreach (string lBone in new[] { "Leg", "Knee", "Foot" })
		{
			lFoot = SceneObjects.Child(lFoot, lBone);
		}
		SceneObjects.Add<OutfitItem>(pModel, "p_BallBone", SceneObjects.Child(lFoot, "BallBone"), "p_BallBoneFlying", SceneObjects.Child(pModel.transform, "BallBoneFlying"));
	}

	/// <summary>
	/// The script of a text shown over the game for a kick or a target's hit (a goal): the label
	/// it writes a word (and a goal's points) into and colours, and the tween that moves it.
	/// </summary>
	public static void BallText(UILabel pText, GenericTextPage.eGenericTextType pType)
	{
		Array lMoves = Array.CreateInstance(typeof(global::BallText).GetNestedType("MovementData", System.Reflection.BindingFlags.NonPublic), 1);
		object[] lValues = { "m_MovementTweens", new[] { SceneObjects.Add<TweenPosition>("Move", pText.transform) }, "m_MovementDatas", lMoves,
			"m_RandomWordLabel", pText, "m_ColourWidgets", new UIWidget[] { pText } };
		if (pType == GenericTextPage.eGenericTextType.TargetHit)
		{
			SceneObjects.Add<BallHitText>(pText.gameObject, lValues.Concat(new object[] { "m_HitLabel", pText, "m_WordList", new[] { "Goals" } }).ToArray());
		}
		else
		{
			SceneObjects.Add<BallKickText>(pText.gameObject, lValues.Concat(new object[] { "m_Colours", new[] { Color.white }, "m_WordList", new[] { "KickIt" } }).ToArray());
		}
	}

	/// <summary>The height of a carriage's roof, which the ramp beside it climbs past.</summary>
	const float kRoof = 2f;

	/// <summary>
	/// A ramp or roof on the track layer (walked on, harmless) named pName, its surface rising from
	/// pFrom to pTo over its pLength, centred on the collision.
	/// </summary>
	static Action<TrackObjectCollision> Slope(string pName, float pFrom, float pTo, float pLength)
	{
		return pCollision =>
		{
			BoxCollider lBox = SceneObjects.Add<BoxCollider>(pName, pCollision.transform);
			lBox.gameObject.layer = (int)GameController.GameLayers.Track;
			lBox.transform.localPosition = new Vector3(0f, (pFrom + pTo) / 2f - 0.05f, 0f);
			lBox.transform.localRotation = Quaternion.Euler(-Mathf.Atan2(pTo - pFrom, pLength) * Mathf.Rad2Deg, 0f, 0f);
			lBox.size = new Vector3(1.5f, 0.1f, Mathf.Sqrt(pLength * pLength + (pTo - pFrom) * (pTo - pFrom)));
		};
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
