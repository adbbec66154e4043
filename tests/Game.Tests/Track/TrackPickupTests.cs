using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Pickups laid by the track: coin paths, jump paths, placeholder pickups and the pickup rules
/// that show or hide track objects.
/// </summary>
public class TrackPickupTests
{
	const string kCoin = "Prefabs/Pickups/Coin.prefab";
	const string kMagnet = "Prefabs/Pickups/Magnet.prefab";
	const string kMultiplier = "Prefabs/Pickups/Multiplier.prefab";
	const float kFar = 1000f;

	/// <summary>A coin model the runner collects, as the pickup prefabs are.</summary>
	static void CoinModel(RunScene pScene)
	{
		TrackContent.Asset<CoinPickup>(kCoin).ModelType = pScene.Pickups.FindPickupFromTag("Pickup_CoinSmall").DataReference;
	}

	static List<Vector3> Models(Component pView)
	{
		List<Vector3> lPositions = new List<Vector3>();
		foreach (Transform lModel in pView.transform)
		{
			if (lModel.gameObject.activeSelf)
			{
				lPositions.Add(lModel.position);
			}
		}
		return lPositions;
	}

	[Fact]
	public void CoinPathLaysItsCoinsAlongTheLaneAtItsSpacingBentByItsCurve()
	{
		RunScene lScene = TrackContent.Reset();
		CoinModel(lScene);
		PickupPathData lPath = TrackContent.Data<PickupPathData>("Lane0", 10f, kCoin);
		lPath.zoneLength = 10f;
		lPath.spacing = 4f;
		lPath.splineOffsetCurveX = AnimationCurve.Linear(0f, 0f, 10f, 2.5f);
		TrackNode lNode = TrackContent.Section(50f, lPath);

		lNode.UpdateNodeTree(0f, kFar, kFar, kFar, kFar);

		PickupPathTrackView lView = Object.FindObjectOfType<PickupPathTrackView>();
		float lY = lScene.Pickups.m_PickupYOffset;
		List<Vector3> lCoins = Models(lView);
		Assert.Equal(3, lCoins.Count);
		TrackContent.AssertNear(new Vector3(-3f, lY, 10f), lCoins[0]);
		TrackContent.AssertNear(new Vector3(-2f, lY, 14f), lCoins[1]);
		TrackContent.AssertNear(new Vector3(-1f, lY, 18f), lCoins[2]);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void RunnerJumpingAtAJumpPathsFirstCoinCollectsEveryCoinOnTheArc()
	{
		RunScene lScene = TrackContent.Reset();
		CoinModel(lScene);
		TrackContent.Run(lScene, TrackContent.Data<JumpPathData>("Lane1", 30f, kCoin));
		EngineLoop.Step();
		JumpPathTrackView lView = Object.FindObjectOfType<JumpPathTrackView>();
		List<Vector3> lCoins = Models(lView);
		// The arc's top is at the path's place, 30 into the second piece.
		Vector3 lTop = lCoins.Find(c => c.y == lCoins.ConvertAll(p => p.y).Max());
		Assert.Equal(80f, lTop.z, 1);
		Assert.True(lCoins.Count > 3);

		while (lScene.Player.m_HugoTransform.position.z < lCoins[0].z - 0.3f)
		{
			EngineLoop.Step();
		}
		Input.SetKey(KeyCode.UpArrow, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.UpArrow, false);
		EngineLoop.StepSeconds(1.5f);

		Assert.Equal(lCoins.Count, (int)lScene.Ui.m_Coins);
		Assert.Empty(RunScene.Exceptions());
	}

	/// <summary>The lane item view of pData on the active track starting at pStart.</summary>
	static ITrackObjectTrackView View(EndlessTrackController pController, float pStart, TrackObjectData pData)
	{
		TrackNode lNode = pController.builder.activeTracks.Find(n => Mathf.Approximately(n.transform.position.z, pStart));
		TrackNodeLayerMgr lItems = lNode.GetLayerMgr(TrackNode.LayerMgrId.LaneItem);
		for (int i = 0; i < lItems.trackViewCount; i++)
		{
			if (lItems.GetTrackView(i) != null && lItems.GetTrackView(i).iData.splineName == pData.splineName)
			{
				return lItems.GetTrackView(i);
			}
		}
		return null;
	}

	[Fact]
	public void TrackObjectShowsWhileItsPickupIsOnAndARuleForItsOwnTrackWaitsForTheRunner()
	{
		RunScene lScene = TrackContent.Reset();
		TrackObjectData lMagnetOnly = TrackContent.Data<TrackObjectData>("Lane0", 10f);
		lMagnetOnly.pickupBehaviour = new[] { new TrackObjectData.PickupBehaviour { pickup = eTrackObjectPickup.Magnet, maxUpgrade = 5, behaviour = eTrackObjectBehaviour.Show } };
		TrackObjectData lOwnTrack = TrackContent.Data<TrackObjectData>("Lane2", 10f);
		lOwnTrack.pickupBehaviour = new[] { new TrackObjectData.PickupBehaviour { pickup = eTrackObjectPickup.Magnet, maxUpgrade = 5, behaviour = eTrackObjectBehaviour.Show, limitToSameTrack = true } };
		EndlessTrackController lController = TrackContent.Run(lScene, lMagnetOnly, lOwnTrack);
		EngineLoop.Step();
		GameObject lShown = View(lController, 50f, lMagnetOnly).gameObject;
		GameObject lWaiting = View(lController, 50f, lOwnTrack).gameObject;
		Assert.False(lShown.activeSelf);
		Assert.False(lWaiting.activeSelf);

		// A magnet taken on the start piece: only the rule without a track limit holds.
		lScene.Pickups.OnPickup(null, "Pickup_Magnet", true);
		Assert.True(lShown.activeSelf);
		Assert.False(lWaiting.activeSelf);

		// It hides again when the magnet runs out; a magnet taken on the object's own piece shows
		// the other one too.
		while (lScene.Pickups.IsPickupEnabled(ePickups.Magnet) || lScene.Player.m_HugoTransform.position.z < 52f)
		{
			EngineLoop.Step();
		}
		Assert.False(lShown.activeSelf);
		lScene.Pickups.OnPickup(null, "Pickup_Magnet", true);
		Assert.True(lWaiting.activeSelf);
		Assert.Empty(RunScene.Exceptions());
	}

	/// <summary>The kind of pickup a placeholder shows, or null.</summary>
	static System.Type Shown(ITrackObjectTrackView pView)
	{
		BrivaRo.PickupManager.FFPickupModel lModel = pView.transform.GetComponentInChildren<BrivaRo.PickupManager.FFPickupModel>();
		return lModel == null ? null : lModel.ModelType.GetType();
	}

	[Fact]
	public void PlaceholderShowsAPickupItsRulesAllowAndNothingElseWhileAWordIsOpen()
	{
		RunScene lScene = TrackContent.Reset(s => SceneBuilder.Set(PlaceholderPickupMgr.Instance, "data", new PlaceholderPickupMgr.Data
		{
			pickupData = new List<PlaceholderPickupMgr.PickupData>
			{
				new PlaceholderPickupMgr.PickupData { identifier = "Magnet", type = ePickups.Magnet, modelPath = kMagnet },
				new PlaceholderPickupMgr.PickupData { identifier = "Multiplier", type = ePickups.ScoreMultiplier, modelPath = kMultiplier, minDistance = 100, unaffectedByGlobalInterval = true },
			}
		}));
		CoinModel(lScene);
		TrackContent.Asset<PickupBase>(kMagnet).ModelType = lScene.Pickups.FindPickupFromTag("Pickup_Magnet").DataReference;
		TrackContent.Asset<PickupBase>(kMultiplier).ModelType = lScene.Pickups.FindPickupFromTag("Pickup_ScoreMultiplier").DataReference;
		PlaceholderPickupData lEither = TrackContent.Data<PlaceholderPickupData>("Lane0", 10f);
		lEither.validPickupModels = new List<string> { kMagnet, kMultiplier };
		lEither.fallbackPickupModel = kCoin;
		PlaceholderPickupData lMultiplier = TrackContent.Data<PlaceholderPickupData>("Lane2", 10f);
		lMultiplier.validPickupModels = new List<string> { kMultiplier };
		lMultiplier.fallbackPickupModel = kCoin;
		EndlessTrackController lController = TrackContent.Run(lScene, lEither, lMultiplier);
		EngineLoop.Step();

		// At 60 the multiplier is not due yet (its minimum distance is 100); with the day's word
		// open, a placeholder with no pickup due shows nothing rather than its fallback.
		Assert.True(LetterPickupManager.Instance.WordActive);
		Assert.Equal(typeof(MagnetPickup), Shown(View(lController, 50f, lEither)));
		Assert.Null(Shown(View(lController, 50f, lMultiplier)));
		while (lScene.Player.m_HugoTransform.position.z < 60f)
		{
			EngineLoop.Step();
		}
		// At 160 the multiplier is due; the interval after the magnet holds the magnet back but not
		// the multiplier, which it does not bind.
		Assert.Equal(typeof(ScoreMultiplierPickup), Shown(View(lController, 150f, lEither)));
		Assert.Equal(typeof(ScoreMultiplierPickup), Shown(View(lController, 150f, lMultiplier)));
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void SkyCoinsShowOnlyInsideTheBoostWindowOfARocket()
	{
		RunScene lScene = TrackContent.Reset(s =>
		{
			SceneBuilder.Set(PlaceholderPickupMgr.Instance, "data", TrackScene.PlaceholderPickups());
			SceneBuilder.Add<BoostPickupController>("BoostPickupController", null, b => SceneBuilder.Set(b, "boostPickups", TrackScene.BoostPickups()));
		});
		CoinModel(lScene);
		PickupPathData lSky = TrackContent.Data<PickupPathData>("Lane1", 0f, kCoin);
		lSky.skyPickup = true;
		lSky.zoneLength = 50f;
		lSky.spacing = 5f;
		EndlessTrackController lController = TrackContent.Run(lScene, lSky);
		EngineLoop.StepSeconds(1f);
		Assert.Null(View(lController, 50f, lSky));

		lScene.Pickups.OnPickup(null, "Pickup_Rocket", true);
		EngineLoop.Step();

		BoostPickupController lBoost = BoostPickupController.Instance;
		float lStart = lBoost.startDistanceUnscaled;
		float lEnd = lStart + lBoost.boostLengthExtendedPickupTrim;
		Assert.InRange(lStart, 50f, 100f);
		Assert.InRange(lEnd, 150f, 200f);
		List<float> lShown = Models(View(lController, 50f, lSky).transform).ConvertAll(c => c.z);
		// Of the coins every 5 from 50 to 100, those inside the window (the runner's distance and
		// the track's z may differ by a little).
		for (float z = 50f; z <= 100f; z += 5f)
		{
			bool lIsShown = lShown.Exists(c => Mathf.Abs(c - z) < 0.01f);
			if (z < lStart - 1f || z > lEnd + 1f)
			{
				Assert.False(lIsShown, z + " is outside the window");
			}
			else if (z > lStart + 1f && z < lEnd - 1f)
			{
				Assert.True(lIsShown, z + " is inside the window");
			}
		}
		Assert.Empty(RunScene.Exceptions());
	}
}
