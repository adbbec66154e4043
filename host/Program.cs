using System;
using UnityEngine;

/// <summary>
/// The start: opens the landing scene, runs the engine stand-in's frame loop and creates the root
/// objects of the scenes the game loads, and shows each state the game enters. Options: --frames N
/// (stop after N frames, default 600, or 36000 (ten minutes) with --run); --run (from the main menu, play as a player: the Play
/// button, a run that swipes past obstacles and kicks the ball at targets (Steer) until it has
/// scored a goal and taken a pickup, then keeps to its lane to the crash, the end-of-run screens
/// (the level-up popup among them) and the Play button there for a restart; it stops once the restarted run is under way); --scene Name (open
/// that scene first instead of the landing scene: TShirtEditor, the shirt editor's own scene).
/// </summary>
public static class Program
{
	const string kRaceTrackScene = "RaceTrack";

	static bool s_Run;
	static string s_Scene;
	static bool s_Pressed;
	static int s_Restarts;
	static int s_Goals;
	static int s_Pickups;
	/// <summary>The frames of a tap still to come (its touch ends, then is gone) and the frames to wait after a swipe.</summary>
	static int s_Tap;
	static int s_Wait;
	/// <summary>The last target the player kicked at: a target is kicked at once.</summary>
	static BallTarget s_Target;
	/// <summary>The target of the last kick until the ball hits it (a goal; a points pickup shows the same hit text).</summary>
	static BallTarget s_Kicked;

	public static int Main(string[] pArgs)
	{
		int lFrames = 600;
		for (int i = 0; i < pArgs.Length; i++)
		{
			if (pArgs[i] == "--frames" && i + 1 < pArgs.Length)
			{
				lFrames = int.Parse(pArgs[++i]);
			}
			else if (pArgs[i] == "--scene" && i + 1 < pArgs.Length)
			{
				s_Scene = pArgs[++i];
			}
			else if (pArgs[i] == "--run")
			{
				s_Run = true;
				lFrames = Math.Max(lFrames, 36000);
			}
			else
			{
				Console.WriteLine("Unknown option: " + pArgs[i] + " (options: --frames N, --run, --scene Name)");
				return 2;
			}
		}
		EngineLoop.SceneLoader = LoadScene;
		if (s_Scene != null)
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene(s_Scene);
		}
		else
		{
			OpenLandingScene();
		}
		for (int lFrame = 0; lFrame < lFrames && !EngineLoop.QuitRequested && s_Restarts < 2; lFrame++)
		{
			EngineLoop.Step();
			if (s_Run)
			{
				Play();
			}
		}
		EngineLoop.SendToAll("OnApplicationQuit");
		PlayerPrefs.Save();
		Console.WriteLine("Stopped after " + Time.frameCount + " frames (" + Time.realtimeSinceStartup.ToString("f1") + " s).");
		return 0;
	}

	/// <summary>
	/// The first scene: the LandingSceneController object with the values the scene gives it (its
	/// splash UITexture and the world splash texture). Awake runs once they are set.
	/// </summary>
	public static LandingSceneController OpenLandingScene()
	{
		GameObject lRoot = new GameObject("LandingScene");
		lRoot.SetActive(false);
		GameObject lScreen = new GameObject("ScreenTexture");
		lScreen.transform.SetParent(lRoot.transform, false);
		LandingSceneController lController = lRoot.AddComponent<LandingSceneController>();
		SceneObjects.Set(lController, "m_ScreenTexture", lScreen.AddComponent<UITexture>());
		SceneObjects.Set(lController, "m_WorldScreen", Resources.Load<Texture2D>("LandingScreen/WorldScreen"));
		lRoot.SetActive(true);
		return lController;
	}

	/// <summary>The engine's scene load: the RaceTrack scene's root objects, and the state changes shown; or the T-shirt editor's.</summary>
	public static void LoadScene(string pName)
	{
		Console.WriteLine("Scene loaded: " + pName);
		if (pName == kRaceTrackScene)
		{
			RaceTrackScene.Create();
			GameController.Instance.OnDidBeginState += ShowState;
			PickupManager.Instance.AddPickupEventDelegate(ShowPickup);
		}
		else if (pName == TShirtEditorScene.kName)
		{
			TShirtEditorScene.Create();
		}
	}

	/// <summary>Each pickup but a small coin that the run takes, and its end.</summary>
	static void ShowPickup(ePickups pPickup, bool pOn)
	{
		if (pPickup != ePickups.CoinSmall)
		{
			s_Pickups += pOn ? 1 : 0;
			Console.WriteLine("[Run] " + pPickup + (pOn ? " taken" : " ends") + " at distance " + (int)UI.Instance.m_Distance + ", coins " + (int)UI.Instance.m_Coins);
		}
	}

	/// <summary>Each state the game enters, with the run's distance, score and coins, and the best score and coins the player has saved.</summary>
	static void ShowState(GameController.State pOld, GameController.State pNew)
	{
		UI lUI = UI.Instance;
		Console.WriteLine(string.Format("[Game] {0} -> {1}: distance {2}, score {3}, coins {4} (saved: best score {5}, coins {6})",
			pOld, pNew, (int)lUI.m_Distance, (int)lUI.m_Score, (int)lUI.m_Coins, User.Instance.BestScore, lUI.CurrencyValue("Currency_Coins")));
	}

	/// <summary>
	/// The player of --run: presses Play on the main menu once it shows, keeps to the middle lane,
	/// waits out the save-me offer after the crash, presses Continue on the goals screen (once a
	/// second, each press ending a phase), OK on a message (the rewards the run earned), Collect on
	/// the level-up popup (the goals the run scored may raise the level) and Play on the score screen.
	/// </summary>
	public static void Play()
	{
		GameController lGame = GameController.Instance;
		if (lGame.state == GameController.State.MainMenu && lGame.gameStateAge > 1f && !s_Pressed)
		{
			s_Pressed = true;
			Console.WriteLine("[Player] presses Play");
			UI.Instance.PlayEndlessStartCallback(true);
		}
		else if (UIScreenBase.TopScreen is GoalsEndScreen && Time.frameCount % 60 == 0)
		{
			Console.WriteLine("[Player] presses Continue on the goals screen");
			((GoalsEndScreen)UIScreenBase.TopScreen).Next();
		}
		else if (UIScreenBase.TopScreen is Message && Time.frameCount % 60 == 0)
		{
			Console.WriteLine("[Player] presses OK on the message");
			((Message)UIScreenBase.TopScreen).OnTickPressed();
		}
		else if (UIScreenBase.TopScreen is LevelUpPopup && Time.frameCount % 60 == 0)
		{
			Console.WriteLine("[Player] presses Collect on the level-up popup");
			((LevelUpPopup)UIScreenBase.TopScreen).OnPurchaseClicked();
		}
		else if (lGame.state == GameController.State.Result && UIScreenBase.TopScreen is ScoreEndFlow && lGame.gameStateAge > 1f && s_Restarts == 0)
		{
			s_Restarts++;
			Console.WriteLine("[Player] presses Play on the score screen");
			((ScoreEndFlow)UIScreenBase.TopScreen).OnRestartClick();
		}
		else if (lGame.state == GameController.State.Endless && s_Restarts == 1 && lGame.gameStateAge > 2f)
		{
			s_Restarts++;
		}
		else if (lGame.state == GameController.State.Endless && s_Restarts == 0 && (s_Goals == 0 || s_Pickups == 0 || s_Wait > 0 || s_Tap > 0))
		{
			Steer();
		}
		else if (lGame.state == GameController.State.Endless && s_Restarts == 0 && PlayerController.Instance.m_HugoTransform.position.x < -1f)
		{
			Console.WriteLine("[Player] swipes back to the middle lane");
			Input.SetKey(KeyCode.RightArrow, true);
			s_Wait = 20;
		}
		if (s_Kicked != null && s_Kicked.p_Hit)
		{
			s_Kicked = null;
			s_Goals++;
			Console.WriteLine("[Run] goal: the ball hits a target, points " + GamePoints.points + " at distance " + (int)UI.Instance.m_Distance + ", coins " + (int)UI.Instance.m_Coins);
		}
	}

	/// <summary>
	/// One frame of a player's run, after the frame's step: a tap to kick the ball at a target in
	/// reach (once), else a swipe away from an obstacle ahead in the runner's lane (to the left where it
	/// is clear, where the track objects stand); the runner then keeps to its lane.
	/// </summary>
	public static void Steer()
	{
		PlayerController lPlayer = PlayerController.Instance;
		Input.SetKey(KeyCode.LeftArrow, false);
		Input.SetKey(KeyCode.RightArrow, false);
		if (s_Tap > 0)
		{
			s_Tap--;
			Input.SetTouches(s_Tap > 0 ? new[] { new Touch { position = new Vector2(100f, 300f), phase = TouchPhase.Ended } } : new Touch[0]);
			return;
		}
		if (s_Wait > 0)
		{
			s_Wait--;
			return;
		}
		Vector3 lAt = lPlayer.m_HugoTransform.position;
		float lWidth = TrackSystemHelper.kTypicalLaneWidth;
		float lLane = Mathf.Round(lAt.x / lWidth) * lWidth;
		if (BallController.Instance.closestTarget == null)
		{
			// The ball controller's target entries are reused for the next target.
			s_Target = null;
		}
		if (BallController.Instance.closestTarget != null && BallController.Instance.closestTarget != s_Target && lPlayer.HasBall)
		{
			s_Target = s_Kicked = BallController.Instance.closestTarget;
			Console.WriteLine("[Player] taps to kick the ball at a target");
			Input.SetTouches(new Touch { position = new Vector2(100f, 300f), phase = TouchPhase.Began });
			s_Tap = 2;
		}
		else if (Blocked(lLane, lAt.y, lAt.z) && !PickupManager.Instance.Invincibility)
		{
			bool lLeft = lLane > -lWidth && !Blocked(lLane - lWidth, lAt.y, lAt.z);
			Console.WriteLine("[Player] swipes " + (lLeft ? "left" : "right") + " past an obstacle at distance " + (int)UI.Instance.m_Distance);
			Input.SetKey(lLeft ? KeyCode.LeftArrow : KeyCode.RightArrow, true);
			s_Wait = 20;
		}
	}

	/// <summary>
	/// Whether an obstacle stands in the lane at x pLane within 15 ahead of pZ, at the height pY
	/// the runner is at: a ramp (the track layer) before it leads over it, and a shin pad's charge
	/// takes the Polygoon's hit.
	/// </summary>
	static bool Blocked(float pLane, float pY, float pZ)
	{
		RaycastHit lHit;
		return Physics.Raycast(new Vector3(pLane, pY + 0.5f, pZ), Vector3.forward, out lHit, 15f, 1 << (int)GameController.GameLayers.Obstacle | 1 << (int)GameController.GameLayers.LaneWalkerObstacle | 1 << (int)GameController.GameLayers.Track)
			&& lHit.collider.gameObject.layer != (int)GameController.GameLayers.Track && !(lHit.collider.tag == "Polygoon" && GamePoints.shinPadCharges > 0);
	}
}
