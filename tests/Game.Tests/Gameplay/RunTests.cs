using UnityEngine;
using Xunit;

public class RunTests
{
	[Fact]
	public void RunAdvancesDistanceAndScore()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();

		EngineLoop.StepSeconds(2.0f);

		Assert.InRange(lScene.Player.Distance, 23.0f, 25.0f);
		Assert.Equal(Mathf.FloorToInt(lScene.Player.Distance), (int)lScene.Ui.m_Score);
		Assert.InRange((int)lScene.Ui.m_Distance, (int)lScene.Player.Distance - 1, (int)lScene.Player.Distance);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void EachMetreScoresTheStoredScoreMultiplier()
	{
		RunScene lScene = RunScene.Create();
		User.Instance.SetSetting("ScoreMultiplier", 3);
		lScene.StartRun();

		EngineLoop.StepSeconds(1.0f);

		Assert.Equal(3 * Mathf.FloorToInt(lScene.Player.Distance), (int)lScene.Ui.m_Score);
	}

	[Fact]
	public void TutorialRunCountsNoDistance()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun(false);

		EngineLoop.StepSeconds(1.0f);

		Assert.Equal(0.0f, lScene.Player.Distance);
		Assert.Equal(0, (int)lScene.Ui.m_Score);
		Assert.True(lScene.Player.InterpolatedLanePosition.z > 10.0f);
	}

	[Fact]
	public void SwipeRightMovesOneLaneAcross()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();

		Input.SetTouches(new Touch { position = new Vector2(100.0f, 300.0f), phase = TouchPhase.Began });
		EngineLoop.Step();
		Input.SetTouches(new Touch { position = new Vector2(200.0f, 310.0f), phase = TouchPhase.Moved });
		EngineLoop.Step();
		Input.SetTouches();
		EngineLoop.StepSeconds(0.5f);

		Assert.Equal(lScene.Player.LaneWidth, lScene.Player.InterpolatedLanePosition.x, 3);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void OppositeKeyTakesTheLaneChangeBack()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();

		Press(KeyCode.RightArrow);
		EngineLoop.Step();
		Press(KeyCode.LeftArrow);
		EngineLoop.StepSeconds(0.5f);

		Assert.Equal(0.0f, lScene.Player.InterpolatedLanePosition.x, 3);
	}

	[Fact]
	public void LockedControlsIgnoreTheKeys()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();
		lScene.Player.ControlState = PlayerController.eControlState.Locked;

		Press(KeyCode.RightArrow);
		EngineLoop.StepSeconds(0.5f);

		Assert.Equal(0.0f, lScene.Player.InterpolatedLanePosition.x, 3);
	}

	[Fact]
	public void JumpLeavesTheGroundAndLands()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();

		Press(KeyCode.UpArrow);
		float lHighest = 0.0f;
		for (int i = 0; i < 30; i++)
		{
			EngineLoop.Step();
			lHighest = Mathf.Max(lHighest, lScene.Player.m_HugoTransform.localPosition.y);
		}
		Assert.False(lScene.Player.OnGround);
		Assert.True(lHighest > 1.0f);

		EngineLoop.StepSeconds(1.5f);

		Assert.True(lScene.Player.OnGround);
		Assert.Equal(0.0f, lScene.Player.m_HugoTransform.localPosition.y);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void DuckRollsForItsTimeAndCountsARoll()
	{
		RunScene lScene = RunScene.Create(s => RunScene.StoreMissionGroups("Roll", "Slam", "Coins"));
		lScene.StartRun();

		Press(KeyCode.DownArrow);
		Assert.True(lScene.Player.GetDuckingState);
		Assert.Equal(1.0f, Top(lScene, 0).CurrentCounter);

		EngineLoop.StepSeconds(0.5f);

		Assert.False(lScene.Player.GetDuckingState);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void SlamInTheAirDropsTheRunnerIntoADuckAndCountsTheSlam()
	{
		RunScene lScene = RunScene.Create(s => RunScene.StoreMissionGroups("Roll", "Slam", "Coins"));
		lScene.StartRun();
		Press(KeyCode.UpArrow);
		EngineLoop.Step(10);
		Assert.True(lScene.Player.m_HugoTransform.localPosition.y > 1.0f);

		Press(KeyCode.DownArrow);
		EngineLoop.StepSeconds(0.2f);

		Assert.True(lScene.Player.OnGround);
		Assert.True(lScene.Player.GetDuckingState);
		Assert.Equal(1.0f, Top(lScene, 1).CurrentCounter);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void DoubleJumpPickupJumpsLonger()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();
		int lJump = AirFrames(lScene);

		lScene.Pickups.OnPickup(null, "Pickup_DoubleJump", true);

		Assert.True(AirFrames(lScene) > lJump + 10);
		Assert.Empty(RunScene.Exceptions());
	}

	/// <summary>The frames a jump keeps the runner off the ground.</summary>
	static int AirFrames(RunScene pScene)
	{
		Press(KeyCode.UpArrow);
		int lFrames = 0;
		while (!pScene.Player.OnGround && lFrames < 300)
		{
			EngineLoop.Step();
			lFrames++;
		}
		return lFrames;
	}

	static Mission Top(RunScene pScene, int pGroup)
	{
		return ((MissionGroup[])SceneBuilder.Get(pScene.Missions, "m_MissionGroups"))[pGroup].TopMission;
	}

	[Fact]
	public void KnockerOnTheTrackPushesTheRunnerALaneAcross()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();
		BoxCollider lKnocker = lScene.PlaceObstacle(8.0f);
		lKnocker.gameObject.name = "KnockerRight";
		lKnocker.gameObject.layer = 14;
		lKnocker.gameObject.tag = "Trigger_Knocker";
		lKnocker.isTrigger = true;

		EngineLoop.StepSeconds(1.5f);

		Assert.True(lScene.Player.m_HugoTransform.position.z > 10.0f);
		Assert.Equal(lScene.Player.LaneWidth, lScene.Player.InterpolatedLanePosition.x, 3);
		Assert.Equal(PlayerController.eState.Running, lScene.Player.HugoState);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void ClosedLaneBesideTheRunnerRefusesTheLaneChange()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();
		BoxCollider lClosed = lScene.PlaceObstacle(0.0f);
		lClosed.gameObject.tag = "LaneClosed";
		lClosed.transform.position = new Vector3(lScene.Player.LaneWidth, 1.5f, lScene.Player.m_HugoTransform.position.z + 10.0f);
		lClosed.size = new Vector3(2.0f, 3.0f, 30.0f);

		// Refused outright: the runner does not start across (a wall beside it would bounce it back).
		Press(KeyCode.RightArrow);
		float lFurthest = 0.0f;
		for (int i = 0; i < 30; i++)
		{
			EngineLoop.Step();
			lFurthest = Mathf.Max(lFurthest, lScene.Player.InterpolatedLanePosition.x);
		}

		Assert.Equal(0.0f, lFurthest, 3);
		Assert.Equal(PlayerController.eState.Running, lScene.Player.HugoState);
		Assert.Empty(RunScene.Exceptions());
	}

	[Fact]
	public void PurchaseTutorialHoldsTheControlsUntilItIsClosed()
	{
		RunScene lScene = RunScene.Create();
		lScene.StartRun();

		lScene.Hud.LockControls();
		Press(KeyCode.RightArrow);
		EngineLoop.StepSeconds(0.5f);
		Assert.Equal(0.0f, lScene.Player.InterpolatedLanePosition.x, 3);
		Assert.True(PurchaseTutorial.Instance.IsTutorialActive());

		PurchaseTutorial.Instance.HideMenu();
		Press(KeyCode.RightArrow);
		EngineLoop.StepSeconds(0.5f);

		Assert.True(PurchaseTutorial.Instance.IsTutorialComplete());
		Assert.Equal(lScene.Player.LaneWidth, lScene.Player.InterpolatedLanePosition.x, 3);
	}

	[Fact]
	public void LockingAfterThePurchaseTutorialGivesTheControlsStraightBack()
	{
		RunScene lScene = RunScene.Create();
		User.Instance.SetSetting("Tutorial_Purchase", true);
		lScene.StartRun();

		lScene.Hud.LockControls();

		Assert.Equal(PlayerController.eControlState.Driving, lScene.Player.ControlState);
		Assert.False(PurchaseTutorial.Instance.IsScreenActive);
	}

	static void Press(KeyCode pKey)
	{
		Input.SetKey(pKey, true);
		EngineLoop.Step();
		Input.SetKey(pKey, false);
	}
}
