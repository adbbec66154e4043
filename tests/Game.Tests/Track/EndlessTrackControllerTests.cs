/*
 * Exercises the endless track controller against a small fixture: one 50-long layout shared by a
 * start track and a straight track. The tests cover building the controller, queuing the start
 * track, zones, seeded challenges, test lists, streaming tracks as the player moves, distance
 * lookups and skipping past earlier theme transitions. Every test rebuilds the fixture through
 * BuildController, which resets TrackContent first so no registered track or layer carries over
 * from an earlier test. StartedController follows the order a live run uses: Reset, then
 * EnqueueStartTrack, then UpdateLayersAhead, passing one counter of added items by ref through
 * both calls.
 */
using System.Collections.Generic;
using BrivaRo.Random;
using UnityEngine;
using Xunit;

public class EndlessTrackControllerTests
{
	/// <summary>
	/// These asset paths act as keys: the same strings register the content, fill the builder data
	/// and are compared against the queued items.
	/// </summary>
	const string kStraight = "Prefabs/Track Prefabs/Straight.prefab";
	const string kStart = "Prefabs/Track Prefabs/Start.prefab";
	const string kSetPiece = "Prefabs/Track Layers/LaneItems/SetPiece.prefab";
	const string kRocks = "Prefabs/Track Layers/LaneItems/Rocks.prefab";
	const string kWalls = "Prefabs/Track Layers/LaneItems/Walls.prefab";
	const string kSpacer = "Prefabs/Track Layers/LaneItems/Spacer.prefab";
	const string kTutorial = "Prefabs/Track Layers/LaneItems/Tutorial.prefab";
	const string kGround = "Prefabs/Track Layers/BaseMeshes/Ground.prefab";

	/// <summary>
	/// A start track and a straight track, both 50 long, with a set piece, two ordinary lane
	/// items, a spacer and a tutorial layer; speed rising from 10 to 20 over 10 seconds.
	/// </summary>
	static EndlessTrackController BuildController()
	{
		TrackContent.Reset();
		TrackRefBase lLayout = TrackContent.Layout("Straight Layout", 50f);
		TrackContent.Track(kStraight, lLayout, TrackCategory.Random);
		TrackContent.Track(kStart, lLayout, TrackCategory.Start);
		TrackContent.Layer(kSetPiece, lLayout, LayerCategory.SetPiece);
		// Category 0 marks an ordinary lane item, the kind the challenge criteria below keep once
		// set pieces, spacers and tutorials are excluded.
		TrackContent.Layer(kRocks, lLayout, 0);
		TrackContent.Layer(kWalls, lLayout, 0);
		TrackContent.Layer(kSpacer, lLayout, LayerCategory.TrackSpacer);
		TrackContent.Layer(kTutorial, lLayout, LayerCategory.Tutorial);
		// Ground is passed in the base mesh list, not the lane item list, which is why queued
		// items carry it as baseMesh.
		TrackContent.Layer(kGround, lLayout, 0);
		// The 8 is the instance count per track pool, which the build test checks as the start
		// pool's count.
		return TrackContent.Controller(TrackContent.BuilderData(new[] { kStraight, kStart }, 8, new[] { kSetPiece, kRocks, kWalls, kSpacer, kTutorial }, new[] { kGround }));
	}

	/// <summary>
	/// A controller reset and started with its start track and the tracks ahead of it.
	/// </summary>
	static EndlessTrackController StartedController()
	{
		EndlessTrackController lController = BuildController();
		// Both enqueue calls below add to this counter of queue items.
		int lAdded = 0;
		lController.Reset();
		lController.EnqueueStartTrack(ref lAdded, 1000f);
		// UpdateLayersAhead turns queued items into active tracks; the update test then finds
		// three active tracks with the start track current.
		lController.UpdateLayersAhead(ref lAdded);
		return lController;
	}

	/// <summary>
	/// Lists the lane item path of every queue entry in queue order, with null for entries that
	/// have no lane item, such as the start track.
	/// </summary>
	static List<string> LaneItems(EndlessTrackController pController)
	{
		List<string> lItems = new List<string>();
		for (int i = 0; i < pController.trackQueueCount; i++)
		{
			lItems.Add(pController.GetTrackQueueItem(i).laneitem);
		}
		return lItems;
	}

	[Fact]
	public void BuildMakesTheTrackBuilderAndTheDistanceSpeedCurve()
	{
		EndlessTrackController lController = BuildController();

		TrackNodePool lPool;
		Assert.True(lController.builder.TryGetPool(kStart, out lPool));
		Assert.Equal(8, lPool.count);
		// 10 + t over 10 s: 62.5 is covered after 5 s and 150 after 10 s.
		Assert.Equal(10f, lController.EvaluateSpeedAtDistance(0f), 2);
		// Distance run is 10t + t²/2. At t = 5 that is 50 + 12.5 = 62.5 with speed 15, and at t =
		// 10 it is 100 + 50 = 150 with speed 20, so the curve maps distance to speed.
		Assert.Equal(15f, lController.EvaluateSpeedAtDistance(62.5f), 2);
		Assert.Equal(20f, lController.EvaluateSpeedAtDistance(150f), 2);
		// No exceptions may have been recorded while building.
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void StartTrackIsQueuedFromTheStartCategory()
	{
		EndlessTrackController lController = BuildController();
		int lAdded = 0;

		// Returns the queued length, here one 50-long start track, and adds one to lAdded.
		float lLength = lController.EnqueueStartTrack(ref lAdded, 1000f);

		Assert.Equal(50f, lLength, 3);
		Assert.Equal(1, lAdded);
		Assert.Equal(kStart, lController.GetTrackQueueItem(0).trackPrefabPath);
		Assert.Equal(kGround, lController.GetTrackQueueItem(0).baseMesh);
		// The start track gets a base mesh but no lane item.
		Assert.Null(lController.GetTrackQueueItem(0).laneitem);
	}

	[Fact]
	public void ZoneInterleavesSpacersAndMovesTheSetPieceToTheMiddle()
	{
		EndlessTrackController lController = BuildController();
		int lAdded = 0;

		// Only approxZoneLength is set: 200 is room for four 50-long content tracks before spacers
		// are added.
		lController.EnqueueZoneTracks(ref lAdded, new ZoneDimensions { approxZoneLength = 200f });

		// The set piece (50) leaves 150 for three random tracks; a spacer follows each of the four,
		// then the set piece moves from the front to the middle.
		List<string> lItems = LaneItems(lController);
		// Four content tracks plus four spacers make eight entries, and 8 × 50 = 400 is the queue
		// length checked at the end.
		Assert.Equal(8, lAdded);
		Assert.Equal(8, lItems.Count);
		List<int> lSpacers = new List<int>();
		for (int i = 0; i < lItems.Count; i++)
		{
			if (lItems[i] == kSpacer)
			{
				lSpacers.Add(i);
			}
		}
		// Because the set piece moved to index 3 after the spacers were placed, the spacer indices
		// are not evenly spaced.
		Assert.Equal(new[] { 0, 2, 5, 7 }, lSpacers);
		Assert.Equal(kSetPiece, lItems[3]);
		// No tutorial entry is queued in this zone.
		Assert.DoesNotContain(kTutorial, lItems);
		Assert.Equal(400f, lController.FindLengthInQueue(), 3);
	}

	[Fact]
	public void ChallengeQueuesASeededRunAtAFixedSpeed()
	{
		EndlessTrackController lController = BuildController();
		// A challenge uses three criteria sets. The starter requires the set piece. The main
		// criteria exclude set pieces, spacers and tutorials, which leaves Rocks and Walls. The
		// spacer criteria require the spacer layer.
		lController.challengeCriteriaStarter = new EndlessTrackCriteriaData { trackCatsRequire = TrackCategory.Random, laneItemsRequire = LayerCategory.SetPiece };
		lController.challengeCriteria = new EndlessTrackCriteriaData { trackCatsRequire = TrackCategory.Random, laneItemsExclude = LayerCategory.SetPiece | LayerCategory.TrackSpacer | LayerCategory.Tutorial };
		lController.challengeCriteriaSpacers = new EndlessTrackCriteriaData { trackCatsRequire = TrackCategory.Random, laneItemsRequire = LayerCategory.TrackSpacer };
		List<string> lRuns = new List<string>();

		for (int lRun = 0; lRun < 2; lRun++)
		{
			// Each pass resets and reseeds the same way, so the final comparison checks that the
			// same seed yields the same run.
			lController.Reset();
			FFRandom128 lRandom = new FFRandom128();
			lRandom.ReSeed(new[] { 7, 7, 7, 7 });
			// The 14 passed here is the fixed speed checked on the last queued entry.
			lController.BeginChallenge(lRandom, 7, 14f);
			lRuns.Add(string.Join(",", LaneItems(lController)));
		}

		List<string> lItems = LaneItems(lController);
		// 121 entries: the start entry with no lane item, the set piece, 59 spacer-and-item pairs
		// from index 2 to 119, and a last entry at 120.
		Assert.Equal(121, lItems.Count);
		Assert.Null(lItems[0]);
		Assert.Equal(kSetPiece, lItems[1]);
		for (int i = 2; i < 120; i += 2)
		{
			Assert.Equal(kSpacer, lItems[i]);
			Assert.Contains(lItems[i + 1], new[] { kRocks, kWalls });
		}
		Assert.Equal(14f, lController.GetTrackQueueItem(120).speed);
		Assert.Equal(lRuns[0], lRuns[1]);
	}

	[Fact]
	public void TestTrackListQueuesEachSectionItsRepeatCount()
	{
		EndlessTrackController lController = BuildController();
		// TrackSectionListData is a component, so it needs a GameObject to be added to.
		TrackSectionListData lList = new GameObject("Tests").AddComponent<TrackSectionListData>();
		// One list repeat. The first section repeats its lane items once, and the second is marked
		// ignore.
		lList.repeatListCount = 1;
		lList.sections = new[]
		{
			new TrackSectionData { laneItems = new[] { kWalls }, repeatLaneItems = 1, laneItemCriteria = new TrackSectionData.Criteria { trackCatsRequire = TrackCategory.Random } },
			new TrackSectionData { laneItems = new[] { kRocks }, ignore = true, laneItemCriteria = new TrackSectionData.Criteria() },
		};
		int lAdded = 0;

		lController.EnqueueTestTracks(ref lAdded, lList);

		// The ignored Rocks section adds nothing; every entry comes from the Walls section.
		Assert.Equal(new[] { kWalls, kWalls, kWalls, kWalls }, LaneItems(lController));
	}

	[Fact]
	public void UpdateFollowsThePlayerCullingTracksBehindAndAddingTracksAhead()
	{
		EndlessTrackController lController = StartedController();
		// Right after starting, currentNode is the start track.
		TrackNode lStart = lController.currentNode;
		Assert.Equal(3, lController.builder.activeTracks.Count);
		Assert.Equal(kStart, lStart.trackPrefabPath);

		// The player reaches the third track: the start track is culled, one track is kept behind
		// and two are added ahead.
		SceneBuilder.Set(PlayerController.Instance, "m_InterpolatedLanePosition", new Vector3(0f, 0f, 110f));
		// One engine step lets the controller react to z 110, which falls in the track spanning
		// 100 to 150.
		EngineLoop.Step();

		Assert.Equal(100f, lController.currentNode.transform.position.z, 3);
		List<float> lStarts = lController.builder.activeTracks.ConvertAll(n => Mathf.Round(n.transform.position.z));
		// The track at 0 is gone, 50 is the one kept behind, 100 is current, and 150 and 200 are
		// the new tracks ahead.
		Assert.Equal(new[] { 50f, 100f, 150f, 200f }, lStarts);
		// Four tracks of 50 give 200.
		Assert.Equal(200f, lController.FindLengthInActiveTracks(), 3);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void DistancesAlongTheActiveTracksAreMeasuredFromThePlayersFront()
	{
		EndlessTrackController lController = StartedController();
		// The player's front 20 into the start track, 20 run; the tracks start at 0, 50 and 100.
		PlayerController lPlayer = PlayerController.Instance;
		// The offset from the interpolated lane position to the collision front is measured first,
		// so the front can be placed at exactly 20.
		float lFrontOffset = lPlayer.GetHugoCollisionFront().z - ((Vector3)SceneBuilder.Get(lPlayer, "m_InterpolatedLanePosition")).z;
		SceneBuilder.Set(lPlayer, "m_InterpolatedLanePosition", new Vector3(0f, 0f, 20f - lFrontOffset));
		SceneBuilder.Set(lPlayer, "m_DistanceUnscaled", 20f);

		Assert.Equal(20f, lController.FindLengthFromHugoToStartOfActiveTracks(), 3);
		// The active tracks run from 0 to 150, so from a front at 20 they end 130 ahead.
		Assert.Equal(130f, lController.FindLengthFromHugoToEndOfActiveTracks(), 3);
		TrackNode lNode;
		float lTravel;
		// Distance 80 falls in the second track (50 to 100), 30 into it, so the returned travel is
		// the fraction 30 / 50 = 0.6.
		Assert.True(lController.FindDistanceInTrack(80f, out lNode, out lTravel));
		Assert.Same(lController.builder.activeTracks[1], lNode);
		Assert.Equal(0.6f, lTravel, 3);
		// 160 lies past the 150 where the active tracks end, so the lookup returns false.
		Assert.False(lController.FindDistanceInTrack(160f, out lNode, out lTravel));
	}

	[Fact]
	public void StartTrackPastEarlierTransitionsCountsThemWrappingTheOrderAndKeepingTheLastDimensions()
	{
		EndlessTrackController lController = BuildController();
		// Two transitions in the order, with one dimension set for each.
		lController.transitionOrder = new[] { new EndlessTransitionCriteria { name = "A" }, new EndlessTransitionCriteria { name = "B" } };
		lController.transitionDimensions = new[] { new TransitionDimensions(), new TransitionDimensions() };
		lController.Reset();
		int lAdded = 0;

		// The third argument is the number of transitions already passed.
		lController.EnqueueStartTrack(ref lAdded, 300f, 2);

		Assert.Equal(2, lController.transitionCount);
		// Passing two transitions in an order of two wraps the criteria index back to 0, while the
		// dimension index stops at the last entry, 1.
		Assert.Equal(0, lController.transitionCriteriaIdx);
		Assert.Equal(1, lController.transitionDimIdx);
		// The next transition distance is the 300 passed in, read with SceneBuilder.Get.
		Assert.Equal(300f, (float)SceneBuilder.Get(lController, "nextThemeTransitionDistance"));
		Assert.Equal(kStart, lController.GetTrackQueueItem(0).trackPrefabPath);
	}
}
