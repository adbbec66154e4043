using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A run on the program's "Day" theme (host/TrackScene), from the host's start and the Play
/// button: the player, ball and track meet the theme's track objects and pickups.
/// </summary>
public class TrackThemeTests
{
	internal static PlayerController PlayRun(string pPrefs = null)
	{
		GameControllerTests.Boot(pPrefs);
		UI.Instance.PlayEndlessStartCallback(true);
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.Endless);
		return PlayerController.Instance;
	}

	internal static void Press(KeyCode pKey)
	{
		Input.SetKey(pKey, true);
		EngineLoop.Step();
		Input.SetKey(pKey, false);
		EngineLoop.Step();
	}

	internal static void Tap()
	{
		Input.SetTouches(new Touch { position = new Vector2(100f, 300f), phase = TouchPhase.Began });
		EngineLoop.Step();
		Input.SetTouches(new Touch { position = new Vector2(100f, 300f), phase = TouchPhase.Ended });
		EngineLoop.Step();
		Input.SetTouches();
	}

	[Fact]
	public void TheRunnerTakesTheCoinsItPassesStaysInTheLanesAndKicksTheBall()
	{
		PlayerController lPlayer = PlayRun();
		CoinPickup lCoin = null;
		EngineLoop.StepSeconds(2f);
		Drive(30f, () => (lCoin = Object.FindObjectsOfType<CoinPickup>().Where(c => c.gameObject.activeInHierarchy && c.transform.position.z > lPlayer.m_HugoTransform.position.z + 20f
			&& c.transform.position.z < lPlayer.m_HugoTransform.position.z + 40f && c.transform.position.y < 3f && c.transform.position.x == 0f).OrderBy(c => c.transform.position.z).FirstOrDefault()) != null);
		float lCoinZ = lCoin.transform.position.z;
		BootTests.StepUntil(() => !lCoin.gameObject.activeSelf);

		// The coin ahead in the middle lane is taken as the runner reaches it.
		Assert.InRange(lPlayer.m_HugoTransform.position.z, lCoinZ - 1f, lCoinZ + 0.5f);
		lPlayer = PlayRun();
		Press(KeyCode.RightArrow);
		EngineLoop.StepSeconds(0.5f);
		Press(KeyCode.RightArrow);
		EngineLoop.StepSeconds(0.5f);
		Assert.Equal(TrackSystemHelper.kTypicalLaneWidth, lPlayer.m_HugoTransform.position.x, 1);
		Tap();
		EngineLoop.StepSeconds(3f);
		Assert.Equal(TrackSystemHelper.kTypicalLaneWidth, lPlayer.m_HugoTransform.position.x, 1);
		Assert.Empty(EngineLoop.Errors.FindAll(e => e.Contains("Exception")));
	}

	[Fact]
	public void AGoalScoredAtATargetOpensTheSaveMeVideoForTheNextRun()
	{
		// A returning player past the first-time flow, its stage saved as done (the main menu's
		// practice highlight ends it: FTUXTests).
		Assert.True(DriveRuns(90f, Goal, () => FTUX.Level = FTUX.Stage.Done));
		Crash();
		BootTests.EndRun();
		((ScoreEndFlow)UIScreenBase.TopScreen).OnContinueClick();
		BootTests.StepUntil(() => UISingletonScreen<TutorialLockPopup>.Instance.IsScreenActive);

		// Back on the main menu the shop button's lock announces the store, opened by the goal; the
		// save-me video is the next lock, opened by the next goal.
		Assert.True(UISingletonScreen<TutorialLockPopup>.Instance.IsScreenActive);
		Assert.False(TutorialController.IsLockActive(TutorialController.eTutorialLock.ScreenStore));
		Assert.True(TutorialController.IsLockActive(TutorialController.eTutorialLock.VideoSaveMe));
		UISingletonScreen<TutorialLockPopup>.Instance.HideMenu();
		UI.Instance.PlayEndlessStartCallback(true);
		for (int lRun = 0; lRun < 3 && TutorialController.IsLockActive(TutorialController.eTutorialLock.VideoSaveMe); lRun++)
		{
			BootTests.StepUntil(() => GameController.Instance.state == GameController.State.Endless);
			Drive(90f, Goal);
			Crash();
			BootTests.EndRun();
			((ScoreEndFlow)UIScreenBase.TopScreen).OnRestartClick();
		}
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.Endless);
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.Death, 120f);
		EngineLoop.StepSeconds(0.5f);

		Assert.True(Video().activeSelf);
		// The video tile's lock announces it, which lets the next lock (the outfits) count its goals; its button revives the runner.
		BootTests.StepUntil(() => UISingletonScreen<TutorialLockPopup>.Instance.IsScreenActive, 2f);
		Assert.True(UISingletonScreen<TutorialLockPopup>.Instance.IsScreenActive);
		UIScene.Click(Video().transform.Find("Button").GetComponent<UIButton>());
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.Endless && !SaveMeScreen.Instance.IsScreenActive, 5f);
		Assert.Equal(PlayerController.eState.Running, PlayerController.Instance.HugoState);
		Assert.Empty(EngineLoop.Errors.FindAll(e => e.Contains("Exception")));
	}

	/// <summary>Whether a hit text shows over the run: a goal's, or a points pickup's (its points count as goals too).</summary>
	static bool Goal()
	{
		return Object.FindObjectsOfType<BallHitText>().Any(t => t.gameObject.activeInHierarchy);
	}

	/// <summary>From the run, back to the middle lane and on into its next wall.</summary>
	internal static void Crash()
	{
		while (PlayerController.Instance.m_HugoTransform.position.x < -1f && GameController.Instance.state == GameController.State.Endless)
		{
			Press(KeyCode.RightArrow);
			EngineLoop.StepSeconds(0.5f);
		}
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.Death, 120f);
	}

	static GameObject Video()
	{
		return (GameObject)SceneBuilder.Get(SaveMeScreen.Instance, "m_WatchVideoButton");
	}

	[Fact]
	public void TheRunMeetsAndUsesEachPickupOfTheTable()
	{
		System.Collections.Generic.HashSet<ePickups> lUsed = new System.Collections.Generic.HashSet<ePickups>();
		ePickups[] lTable = { ePickups.Magnet, ePickups.ScoreMultiplier, ePickups.CoinMultiplier, ePickups.Rocket, ePickups.Invincibility, ePickups.DoubleJump, ePickups.PointsLarge };
		DriveRuns(180f, () => lTable.All(lUsed.Contains), () => PickupManager.Instance.AddPickupEventDelegate((ePickups pPickup, bool pOn) => lUsed.Add(pPickup)));

		Assert.Equal(lTable, lTable.Where(lUsed.Contains));
		Assert.Empty(EngineLoop.Errors.FindAll(e => e.Contains("Exception")));
	}

	[Fact]
	public void AnInvincibleRunnerSmashesTheBarrierIntoARingOfCoins()
	{
		BreakableObjectCollision lBarrier = null;
		Assert.True(DriveRuns(120f, () => (lBarrier = Object.FindObjectsOfType<BreakableObjectCollision>().FirstOrDefault(b => PickupManager.Instance.Invincibility && PlayerController.Instance.BoostState == PlayerController.eBoostState.None && b.gameObject.activeInHierarchy
			&& Mathf.Abs(b.transform.position.x - PlayerController.Instance.m_HugoTransform.position.x) < 1f && b.transform.position.z > PlayerController.Instance.m_HugoTransform.position.z
			&& b.transform.position.z < PlayerController.Instance.m_HugoTransform.position.z + 30f)) != null));
		int lCoins = UI.Instance.m_Coins;
		// On into the barrier: the program's player would swipe past it.
		BootTests.StepUntil(() => !lBarrier.gameObject.activeInHierarchy, 5f);

		Assert.False(lBarrier.gameObject.activeInHierarchy);
		Assert.Equal(GameController.State.Endless, GameController.Instance.state);
		// The pickup spawner's ring of small coins around the point of the smash.
		Assert.InRange(Object.FindObjectsOfType<CoinPickup>().Count(c => c.gameObject.activeInHierarchy && c.transform.parent.name == "CoinSmallPoolTransform") + UI.Instance.m_Coins - lCoins, 5, 10);
		Assert.Empty(EngineLoop.Errors.FindAll(e => e.Contains("Exception")));
	}

	[Fact]
	public void TheRunnerClimbsTheRampOntoATrainAndJumpsOffItsRoof()
	{
		Collider lRamp = null;
		// Into the train's lay-out, its ramp 20 ahead.
		Assert.True(DriveRuns(120f, () => (lRamp = Object.FindObjectsOfType<BoxCollider>().FirstOrDefault(b => b.name == "Slope" && b.gameObject.activeInHierarchy && PlayerController.Instance.OnGround
			&& b.transform.position.z > PlayerController.Instance.m_HugoTransform.position.z + 20f && b.transform.position.z < PlayerController.Instance.m_HugoTransform.position.z + 24f)) != null));
		PlayerController lPlayer = PlayerController.Instance;
		while (lPlayer.m_HugoTransform.position.x > lRamp.transform.position.x + 0.1f)
		{
			Press(KeyCode.LeftArrow);
			EngineLoop.StepSeconds(0.3f);
		}
		BootTests.StepUntil(() => lPlayer.m_HugoTransform.position.z > lRamp.transform.position.z + 7f && lPlayer.OnGround, 5f);

		// Up the ramp on to the standing carriage's roof, then a jump off it, back on the ground beyond.
		Assert.InRange(lPlayer.m_HugoTransform.position.y, 1.9f, 2.4f);
		Press(KeyCode.UpArrow);
		BootTests.StepUntil(() => lPlayer.m_HugoTransform.position.y < 0.01f, 5f);
		Assert.True(lPlayer.m_HugoTransform.position.z > lRamp.transform.position.z + 15f);
		Assert.Equal(GameController.State.Endless, GameController.Instance.state);
		Assert.Empty(EngineLoop.Errors.FindAll(e => e.Contains("Exception")));
	}

	[Fact]
	public void AShinPadChargeTakesThePolygoonsHitAndWithoutOneTheRunnerCrashesIntoIt()
	{
		// The first pads' one charge: the Polygoon's hit takes it and the run goes on (its lane item is one of thirteen: six runs at most).
		Assert.True(DriveRuns(120f, PolygoonAhead) || DriveRuns(120f, PolygoonAhead));
		Assert.Equal(1, GamePoints.shinPadCharges);
		IntoPolygoonsLane();
		BootTests.StepUntil(() => GamePoints.shinPadCharges == 0, 5f);
		EngineLoop.StepSeconds(1f);
		Assert.Equal(0, GamePoints.shinPadCharges);
		Assert.Equal(GameController.State.Endless, GameController.Instance.state);

		// In a run whose charge has gone (as to an earlier Polygoon), the runner crashes into it.
		Assert.True(DriveRuns(120f, PolygoonAhead) || DriveRuns(120f, PolygoonAhead));
		GamePoints.LoseShinPadCharge();
		IntoPolygoonsLane();
		BootTests.StepUntil(() => GameController.Instance.state == GameController.State.Death, 5f);
		Assert.Equal(GameController.State.Death, GameController.Instance.state);
		Assert.Empty(EngineLoop.Errors.FindAll(e => e.Contains("Exception")));
	}

	static BoxCollider s_Polygoon;

	/// <summary>
	/// Whether the Polygoon's body is the first obstacle ahead in the lane of the runner or the lane
	/// beside it, past the tutorial, with the runner on the ground and not invincible.
	/// </summary>
	static bool PolygoonAhead()
	{
		PlayerController lPlayer = PlayerController.Instance;
		if (!GameController.Instance.tutorialComplete || !lPlayer.OnGround || lPlayer.BoostState != PlayerController.eBoostState.None || PickupManager.Instance.Invincibility)
		{
			return false;
		}
		for (int lLane = -1; lLane <= 1; lLane++)
		{
			Vector3 lAt = lPlayer.m_HugoTransform.position;
			lAt.x = lLane * TrackSystemHelper.kTypicalLaneWidth;
			RaycastHit lHit;
			if (Mathf.Abs(lAt.x - lPlayer.m_HugoTransform.position.x) < TrackSystemHelper.kTypicalLaneWidth + 0.5f && Physics.Raycast(lAt + Vector3.up * 0.5f, Vector3.forward, out lHit, 40f,
				1 << (int)GameController.GameLayers.Obstacle | 1 << (int)GameController.GameLayers.LaneWalkerObstacle | 1 << (int)GameController.GameLayers.Track) && lHit.collider.tag == "Polygoon" && lHit.distance > 15f)
			{
				s_Polygoon = (BoxCollider)lHit.collider;
				return true;
			}
		}
		return false;
	}

	/// <summary>Into the Polygoon's lane, turning back a lane change that the program's player began away from it.</summary>
	static void IntoPolygoonsLane()
	{
		PlayerController lPlayer = PlayerController.Instance;
		while (Mathf.Abs(lPlayer.m_HugoTransform.position.x - s_Polygoon.transform.position.x) > 0.1f && GameController.Instance.state == GameController.State.Endless)
		{
			Press(lPlayer.m_HugoTransform.position.x > s_Polygoon.transform.position.x ? KeyCode.LeftArrow : KeyCode.RightArrow);
			EngineLoop.StepSeconds(0.3f);
		}
	}

	[Fact]
	public void TheProgramsPlayerRunsUpTheRampOnToTheRooftopAndDropsBackDown()
	{
		// The program's player keeps clear of the middle lane's walls: up the side lane's ramp, on to the roof past the rooftop line.
		Assert.True(DriveRuns(120f, () => PlayerController.Instance.m_HugoTransform.position.y >= TrackScene.kRooftopHeight - 0.1f && PlayerController.Instance.OnGround
			&& PlayerController.Instance.BoostState == PlayerController.eBoostState.None));
		BootTests.StepUntil(() => PlayerController.Instance.m_HugoTransform.position.y < 0.01f, 5f);

		Assert.True(PlayerController.Instance.OnGround);
		Assert.Equal(GameController.State.Endless, GameController.Instance.state);
		Assert.Empty(EngineLoop.Errors.FindAll(e => e.Contains("Exception")));
	}

	/// <summary>
	/// Plays runs from the host's start (on the player's saves in pPrefs, pSetup readying each) until
	/// pDone holds: the track is drawn at random, so a run that ends before it meets what pDone waits
	/// for is played again, three at most.
	/// </summary>
	internal static bool DriveRuns(float pSeconds, System.Func<bool> pDone, System.Action pSetup = null, string pPrefs = null)
	{
		for (int lRun = 0; lRun < 3; lRun++)
		{
			PlayRun(pPrefs);
			if (pSetup != null)
			{
				pSetup();
			}
			Drive(pSeconds, pDone);
			if (pDone())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>Plays up to pSeconds of the run as the program's player steers it (Program.Steer), stopping once pDone holds.</summary>
	internal static void Drive(float pSeconds, System.Func<bool> pDone = null)
	{
		for (float lEnd = Time.time + pSeconds; Time.time < lEnd && GameController.Instance.state == GameController.State.Endless && (pDone == null || !pDone());)
		{
			Program.Steer();
			EngineLoop.Step();
		}
		Input.SetTouches();
		Input.SetKey(KeyCode.LeftArrow, false);
		Input.SetKey(KeyCode.RightArrow, false);
	}

	[Fact]
	public void ATapKicksTheBallAtABallSwitchWhichScoresAndTurnsOn()
	{
		BallSwitchModel lSwitch = null;
		// The runner holds the ball with the theme's switch its closest target, after whatever pickups (a rocket's flight) came first.
		Assert.True(DriveRuns(120f, () => PlayerController.Instance.HasBall && (lSwitch = BallController.Instance.closestTarget?.p_Target.GetComponentInParent<BallSwitchModel>()) != null));
		BallSwitchTrackView lView = Object.FindObjectsOfType<BallSwitchTrackView>().Single(v => (BallSwitchModel)SceneBuilder.Get(v, "p_BallSwitchModel") == lSwitch);
		int lPoints = GamePoints.points + TrackScene.kGoalPoints * GamePoints.pointsMultiplier * GamePoints.pointsMultiplierBoost;
		// The program's player taps at it.
		Drive(2f, () => GamePoints.points >= lPoints);

		Assert.Equal(lPoints, GamePoints.points);
		Assert.Equal(BallSwitchTrackView.SwitchState.On, SceneBuilder.Get(lView, "p_State"));
		Assert.True(lSwitch.animation.isPlaying);
		Assert.Empty(EngineLoop.Errors.FindAll(e => e.Contains("Exception")));
	}
}
