using UnityEngine;
using Xunit;

/// <summary>
/// Ball targets laid by the track: a ball switch and a side popper's target, found by the runner
/// coming near, scored by a kick that hits them.
/// </summary>
public class TrackTargetTests
{
	const string kModel = "Prefabs/Targets/Target.model.prefab";
	const string kCollision = "Prefabs/Targets/Target.collision.prefab";

	/// <summary>The scene's target tweens and a pool of 5-point target visuals.</summary>
	static void Targets(RunScene pScene)
	{
		SceneBuilder.Add<TargetController>("TargetController");
		GameObject lVisual = EngineLoop.CreatePrefab("Target5");
		Pool lPool = SceneBuilder.Add<Pool>("Targets5", null, p =>
		{
			SceneBuilder.Set(p, "m_Prefab", lVisual);
			SceneBuilder.Set(p, "m_PoolCount", 1);
		});
		SceneBuilder.Add<TieredTargetController>("TieredTargetController", null, t => SceneBuilder.Set(t, "m_TieredTargets", new[] { new TieredTargetController.TieredTargetPool { m_Pool = lPool, m_AwardedPoints = 5 } }));
	}

	static void Tap()
	{
		Input.SetTouches(new Touch { position = new Vector2(100f, 300f), phase = TouchPhase.Began });
		EngineLoop.Step();
		Input.SetTouches(new Touch { position = new Vector2(100f, 300f), phase = TouchPhase.Ended });
		EngineLoop.Step();
		Input.SetTouches();
	}

	[Fact]
	public void BallSwitchFoundOnTheWayIsScoredByAKickAndSwitchesOn()
	{
		RunScene lScene = TrackContent.Reset(Targets);
		BallSwitchModel lModel = TrackContent.Asset<BallSwitchModel>(kModel);
		lModel.target.localPosition = new Vector3(0f, 2f, 0f);
		lModel.animation.clip = new AnimationClip { name = "Hit", length = 1f };
		BallSwitchCollision lCollision = TrackContent.Asset<BallSwitchCollision>(kCollision);
		TrackScene.Trigger(lCollision.transform, "Near", "Untagged", new Vector3(0f, 1f, -20f), new Vector3(3f, 2f, 30f));
		BallSwitchData lData = TrackContent.Data<BallSwitchData>("Lane1", 30f, kModel, kCollision);
		SceneBuilder.Set(lData, "m_AwardedPoints", 5);
		EndlessTrackController lController = TrackContent.Run(lScene, lData);
		while (BallController.Instance.closestTarget == null && lScene.Player.m_HugoTransform.position.z < 80f)
		{
			EngineLoop.Step();
		}
		Assert.InRange(lScene.Player.m_HugoTransform.position.z, 40f, 50f);
		Assert.Equal(new Vector3(0f, 2f, 80f), BallController.Instance.closestTarget.p_Target.position);
		BallSwitchCollision lOnTrack = Object.FindObjectOfType<BallSwitchCollision>();
		int lPoints = GamePoints.points;

		Tap();
		EngineLoop.StepSeconds(0.5f);

		Assert.Equal(lPoints + 5, GamePoints.points);
		Assert.False(((GameObject)SceneBuilder.Get(lOnTrack, "p_Off")).activeSelf);
		Assert.True(((GameObject)SceneBuilder.Get(lOnTrack, "p_On")).activeSelf);
		Assert.True(lOnTrack.transform.parent.GetComponentInChildren<BallSwitchModel>().animation.isPlaying);
		Assert.Null(BallController.Instance.closestTarget);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void RunningIntoABallSwitchSwitchesItOnAndSlowsTheRunnerUnlessItSparesThem()
	{
		const string kSpares = "Prefabs/Targets/Spares.collision.prefab";
		RunScene lScene = TrackContent.Reset(Targets);
		TrackContent.Asset<BallSwitchModel>(kModel).animation.clip = new AnimationClip { name = "Hit", length = 1f };
		foreach (string lPath in new[] { kCollision, kSpares })
		{
			BallSwitchCollision lCollision = TrackContent.Asset<BallSwitchCollision>(lPath);
			TrackScene.Trigger(lCollision.transform, "Body", "Soft", new Vector3(0f, 1f, 0f), new Vector3(2f, 2f, 0.5f));
			SceneBuilder.Set(lCollision, "p_NoKill", lPath == kSpares);
		}
		BallSwitchData lSpares = TrackContent.Data<BallSwitchData>("Lane1", 10f, kModel, kSpares);
		BallSwitchData lHurts = TrackContent.Data<BallSwitchData>("Lane1", 30f, kModel, kCollision);
		SceneBuilder.Set(lSpares, "m_AwardedPoints", 5);
		SceneBuilder.Set(lHurts, "m_AwardedPoints", 5);
		TrackContent.Run(lScene, lSpares, lHurts);
		float lSlowest = float.MaxValue;
		float lLast = 0f;

		while (lScene.Player.m_HugoTransform.position.z < 85f)
		{
			EngineLoop.Step();
			if (lScene.Player.CurrentVelocity < lLast && lScene.Player.m_HugoTransform.position.z > 20f)
			{
				lSlowest = Mathf.Min(lSlowest, lScene.Player.m_HugoTransform.position.z);
			}
			lLast = lScene.Player.CurrentVelocity;
		}

		// Only the switch that does not spare the runner slows them, as they reach it at 80.
		Assert.InRange(lSlowest, 78f, 81f);
		foreach (BallSwitchCollision lOnTrack in Object.FindObjectsOfType<BallSwitchCollision>())
		{
			if (lOnTrack.transform.position.z < 85f)
			{
				Assert.True(((GameObject)SceneBuilder.Get(lOnTrack, "p_On")).activeSelf);
			}
		}
		Assert.Equal(GameController.State.Endless, lScene.Game.state);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void SidePopperTargetPopsOutAsTheRunnerNearsAndIsScoredByAKick()
	{
		RunScene lScene = TrackContent.Reset(Targets);
		SidePopperTargetModel lModel = TrackContent.Asset<SidePopperTargetModel>(kModel);
		lModel.target.localPosition = new Vector3(0f, 2f, 0f);
		SidePopperTargetCollision lCollision = TrackContent.Asset<SidePopperTargetCollision>(kCollision);
		lCollision.length = 4f;
		// The collision faces the way the target slides (across the lane): its x runs along the lane.
		TrackScene.Trigger(lCollision.transform, "Near", "Untagged", new Vector3(-20f, 1f, 0f), new Vector3(30f, 2f, 3f));
		SidePopperTargetData lData = TrackContent.Data<SidePopperTargetData>("Lane1", 30f);
		lData.modelBoundsMinZ = 0f;
		lData.modelBoundsMaxZ = 0f;
		lData.carriages = new[] { new ModelCollisionPaths { model = kModel, collision = kCollision } };
		SceneBuilder.Set(lData, "m_AwardedPoints", 5);
		TrackContent.Run(lScene, lData);
		while (BallController.Instance.closestTarget == null && lScene.Player.m_HugoTransform.position.z < 80f)
		{
			EngineLoop.Step();
		}
		Transform lTarget = BallController.Instance.closestTarget.p_Target;
		SidePopperTargetModel lOnTrack = lTarget.GetComponentInParent<SidePopperTargetModel>();
		// Found while still off to the side; it slides across the lane as the runner comes.
		Assert.True(lTarget.position.x > 5f);
		int lPoints = GamePoints.points;

		Tap();
		EngineLoop.StepSeconds(0.5f);

		Assert.Equal(lPoints + 5, GamePoints.points);
		Assert.True(((GameObject)SceneBuilder.Get(lOnTrack, "p_On")).activeSelf);
		Assert.False(((GameObject)SceneBuilder.Get(lOnTrack, "p_Off")).activeSelf);
		Assert.Null(BallController.Instance.closestTarget);
		Assert.Empty(RunScene.Exceptions());
	}
}
