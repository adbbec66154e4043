/*
 * Crash and hit tests on track built from track content. Run places a wall, from model and
 * collision prefabs, at a given distance on a 100 long straight section, together with any other
 * track objects. The tests then step the scene and check whether the runner stops, passes through,
 * is chased or respawns, and which game state and screens follow.
 */
using UnityEngine;
using Xunit;

public class ObstacleTests
{
	/// <summary>
	/// Prefab paths shared by the asset registration in Run and by the lane item that places the
	/// wall.
	/// </summary>
	const string kModel = "Prefabs/Obstacles/Wall.model.prefab";
	const string kCollision = "Prefabs/Obstacles/Wall.collision.prefab";

	/// <summary>
	/// A run on a built straight track whose lane items hold a wall in the runner's lane pDistance
	/// ahead (an obstacle body tagged pTag), and pOthers.
	/// </summary>
	static RunScene Run(float pDistance, string pTag = "Obstacle", params TrackObjectData[] pOthers)
	{
		// Reset gives a fresh scene and track content, so every asset is registered after it.
		RunScene lScene = TrackContent.Reset();
		TrackContent.Asset<TrackObjectModel>(kModel);
		TrackObjectCollision lCollision = TrackContent.Asset<TrackObjectCollision>(kCollision);
		// The wall's body uses layer 8, as RunScene.PlaceObstacle does, and a 2 wide, 3 high, 1
		// deep box; pTag selects the kind of hit.
		lCollision.gameObject.layer = 8;
		lCollision.gameObject.tag = pTag;
		lCollision.gameObject.AddComponent<BoxCollider>().size = new Vector3(2.0f, 3.0f, 1.0f);
		// The wall stays at index 0 and pOthers follow it in their order.
		TrackObjectData[] lData = new TrackObjectData[pOthers.Length + 1];
		lData[0] = TrackContent.Data<TrackObjectData>("Lane1", pDistance, kModel, kCollision);
		pOthers.CopyTo(lData, 1);
		TrackNode lNode = TrackContent.Section(100.0f, lData);
		// The controller is pointed at the builder object named "Builder" in place of the scene's
		// own TrackBuilder.
		lScene.Game.endlessController._builder = System.Array.Find(Object.FindObjectsOfType<TrackBuilder>(), b => b.name == "Builder");
		// The node tree is updated before the run starts, so the wall already exists when tests
		// look it up with FindObjectOfType.
		lNode.UpdateNodeTree(0.0f, 1000.0f, 1000.0f, 1000.0f, 1000.0f);
		return lScene;
	}

	[Fact]
	public void CrashIntoAWallStopsTheRunnerAndOffersTheSaveMe()
	{
		RunScene lScene = Run(20.0f);
		lScene.StartRun();

		EngineLoop.StepSeconds(2.5f);

		Assert.Equal(PlayerController.eState.Stopped, lScene.Player.HugoState);
		Assert.Equal(GameController.State.Death, lScene.Game.state);
		// Worked: the wall is centred at 20 and 1 deep, so its near face is at 19.5; the runner
		// stops short of it, between 18 and 19.5.
		Assert.InRange(lScene.Player.m_HugoTransform.position.z, 18.0f, 19.5f);
		Assert.True(SaveMeScreen.Instance.IsScreenActive);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void InvincibleRunnerSmashesThroughTheWall()
	{
		RunScene lScene = Run(20.0f);
		lScene.StartRun();
		// Invincibility is turned on before any step, so it is already active when the runner
		// reaches the wall.
		lScene.Pickups.OnPickup(null, "Pickup_Invincibility", true);
		GameObject lWall = Object.FindObjectOfType<TrackObjectCollision>().gameObject;

		EngineLoop.StepSeconds(2.5f);

		Assert.Equal(PlayerController.eState.Running, lScene.Player.HugoState);
		// Past 25 means the runner went through the wall at 20, and the wall's object is switched
		// off.
		Assert.True(lScene.Player.m_HugoTransform.position.z > 25.0f);
		Assert.False(lWall.activeInHierarchy);
	}

	[Fact]
	public void ShinPadChargeTakesAPolygoonHitOnce()
	{
		RunScene lScene = Run(20.0f, "Polygoon");
		// One charge of PolygoonProtection for the Shin_Guard outfit item; the same JSON is stored
		// as the cached config and as the server's static data.
		string lConfig = "{\"$timestamp\":1800000000000,\"Configs\":[{\"name\":\"Shin_Guard\",\"powers\":[{\"type\":\"PolygoonProtection\",\"value\":1}]}]}";
		User.Instance.SetSetting("CachedShinpadConfig", lConfig);
		// The server's copy, which the game applies once it arrives.
		FuzzNetClient.FuzzServer.Server.Current.StaticData["ShinpadConfig"] = new FuzzNetClient.StaticDataAPI.Core.GetStaticDataResponse { StaticData = (System.Collections.Generic.Dictionary<string, object>)MiniJSON.Json.Deserialize(lConfig), TimeStamp = 1 };
		// The manager starts after both copies are in place and the outfit is registered after it;
		// ResetGame then runs before the run, which begins with one charge.
		OutfitPowerManager.Instance.Start();
		OutfitPowerManager.Instance.RegisterOutfit(new System.Collections.Generic.Dictionary<string, string> { { "Shins", "Shin_Guard" } });
		SceneBuilder.Set(lScene.Hud, "m_ShinPadNotchPrefab", SceneBuilder.Add<ShinPadNotch>(EngineLoop.CreatePrefab("ShinPadNotch")));
		lScene.Ui.ResetGame();
		lScene.StartRun();
		Assert.Equal(1, GamePoints.shinPadCharges);
		GameObject lWall = Object.FindObjectOfType<TrackObjectCollision>().gameObject;

		EngineLoop.StepSeconds(2.5f);

		Assert.Equal(PlayerController.eState.Running, lScene.Player.HugoState);
		Assert.False(lWall.activeInHierarchy);
		// The hit uses up the single charge and switches the wall off instead of stopping the
		// runner.
		Assert.Equal(0, GamePoints.shinPadCharges);
	}

	[Fact]
	public void SoftHitStartsTheChaseAndASecondOneWhileChasedEndsTheRun()
	{
		// The wall at 90 is farther than the runner gets in these 3.5 seconds (the crash test
		// takes about 2.5 seconds to reach 20), so only the soft hits can end the run.
		RunScene lScene = Run(90.0f);
		lScene.StartRun();
		EngineLoop.StepSeconds(0.5f);

		lScene.Player.HurtHugoSoft(null);
		EngineLoop.StepSeconds(0.5f);
		// The first soft hit only starts the chase; the runner keeps running.
		Assert.True(Scylla.Instance.BossFollowPlayer);
		Assert.Equal(PlayerController.eState.Running, lScene.Player.HugoState);

		lScene.Player.HurtHugoSoft(null);
		EngineLoop.StepSeconds(2.5f);

		Assert.Equal(GameController.State.Death, lScene.Game.state);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void TutorialCrashPutsTheRunnerBackAtTheLastRespawnPoint()
	{
		// A respawn point 10 along the alignment spline, before the wall at 30.
		RespawnTriggerData lRespawn = RespawnTriggerData.CreateRespawnZone();
		lRespawn.splineName = TrackScene.kAlignment;
		lRespawn.layerSplineDist = 10.0f;
		lRespawn.transform.localPosition = new Vector3(0.0f, 0.0f, 10.0f);
		RunScene lScene = Run(30.0f, "Obstacle", lRespawn);
		// false leaves the tutorial unfinished, where the test expects a crash to respawn the
		// runner rather than end the run.
		lScene.StartRun(false);

		float lFurthest = 0.0f;
		// Over 150 frames the furthest z is kept, to show the runner reached the wall before being
		// put back.
		for (int i = 0; i < 150; i++)
		{
			EngineLoop.Step();
			lFurthest = Mathf.Max(lFurthest, lScene.Player.m_HugoTransform.position.z);
		}

		// Worked: the wall's near face is at 29.5, so the furthest point lies between 28 and 29.5;
		// afterward the runner is between the respawn at 10 and 20.
		Assert.InRange(lFurthest, 28.0f, 29.5f);
		Assert.InRange(lScene.Player.m_HugoTransform.position.z, 10.0f, 20.0f);
		Assert.Equal(PlayerController.eState.Running, lScene.Player.HugoState);
		Assert.Equal(GameController.State.Endless, lScene.Game.state);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void MysteryBoxStillTutorialLockedComesAsCoins()
	{
		TrackThemeTests.PlayRun();
		Vector3 lAt = PlayerController.Instance.m_HugoTransform.position + new Vector3(0.0f, 1.0f, 40.0f);

		// A chain of 3 mystery boxes, 40 ahead of and 1 above the runner.
		Object.FindObjectOfType<PickupSpawner>().CreatePickup(new PickupSpawner.PickupSpawnerData(PickupSpawner.PickupSpawnerData.ePickupShape.Chain, ePickups.MysteryBox, 1, 3), lAt);

		Assert.True(TutorialController.IsLockActive(TutorialController.eTutorialLock.PickupMysteryBox));
		// While the mystery box lock is active, all 3 come as active coins under the small coin
		// pool.
		Assert.Equal(3, System.Array.FindAll(Object.FindObjectsOfType<CoinPickup>(), c => c.gameObject.activeInHierarchy && c.transform.parent.name == "CoinSmallPoolTransform").Length);
	}
}
